/*
 * Base for app events that Json.NET serializes opt-in, keeping string-keyed properties where
 * "type" holds the event type.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public abstract class AppEvent
{
	[JsonProperty]
	protected Dictionary<string,object> properties;
	
	public abstract Dictionary<string,object> ToDictionary();
	
	protected AppEvent ()
	{
		properties = new Dictionary<string, object>();
	}
	
	public string type
	{
		get {return (string)properties["type"];}
		set {properties["type"] = value;}
	}
}
