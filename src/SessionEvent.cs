/*
 * Session event holding a count and a UTC date. ToDictionary writes the date as a "yyyy-MM-dd
 * HH:mm:ss" string, and the dictionary constructor reads it back.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class SessionEvent : AppEvent {
	public const string TYPE = "Session";
	private string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";
	
	[JsonConstructor]
	public SessionEvent() {
		type = TYPE;
		count = 1;
		date = DateTime.UtcNow;
	}
	
	public SessionEvent(Dictionary<string, object> dict) {
		type = TYPE;
		DateTime timestamp;
		
		count = Convert.ToInt32(dict["count"]);
		// If the date string is null or does not match the format, TryParseExact leaves timestamp
		// at DateTime.MinValue.
		DateTime.TryParseExact(dict["date"] as string, DATE_FORMAT, null, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out timestamp);
		date = timestamp;
	}
	
	public long count {
		get {
			// Unboxing requires the stored value to be a long; the setter always stores one.
			return (long)properties["count"];
		}
		set {
			properties["count"] = value;
		}
	}
		
	public DateTime date {
		get {
			return (DateTime)properties["date"];
		}
		set {
			properties["date"] = value;
		}
	}
	
	public override Dictionary<string, object> ToDictionary() {
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["type"] = type;
		dict["date"] = date.ToString(DATE_FORMAT);
		dict["count"] = count;
		
		return dict;
	}

}
