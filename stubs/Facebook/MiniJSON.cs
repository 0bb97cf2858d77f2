// Stand-in for the JSON reader bundled with the Facebook SDK (Facebook.MiniJSON), built on Newtonsoft.Json.
// Answers Dictionary<string, object>, List<object>, string, long, double, bool or null; null for bad input.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
				{
					reader.DateParseHandling = DateParseHandling.None;
					reader.FloatParseHandling = FloatParseHandling.Double;
					return Convert(JToken.ReadFrom(reader));
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object Convert(JToken token)
		{
			switch (token.Type)
			{
			case JTokenType.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JProperty p in ((JObject)token).Properties())
				{
					dict[p.Name] = Convert(p.Value);
				}
				return dict;
			case JTokenType.Array:
				List<object> list = new List<object>();
				foreach (JToken item in (JArray)token)
				{
					list.Add(Convert(item));
				}
				return list;
			case JTokenType.Integer:
				object n = ((JValue)token).Value;
				return n is long ? n : (double)(System.Numerics.BigInteger)n;
			case JTokenType.Float:
				return System.Convert.ToDouble(((JValue)token).Value);
			case JTokenType.Null:
				return null;
			default:
				return ((JValue)token).Value;
			}
		}
	}
}
