// Stand-in for the engine's PlayerPrefs (UnityEngine): kept as JSON in EngineHost.DataPath/PlayerPrefs.json,
// loaded on first use and written through on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly object s_Lock = new object();
		static Dictionary<string, object> s_Values;

		static string FilePath
		{
			get { return Path.Combine(EngineHost.DataPath, "PlayerPrefs.json"); }
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, object>();
					string path = FilePath;
					if (File.Exists(path))
					{
						try
						{
							foreach (KeyValuePair<string, JToken> pair in JObject.Parse(File.ReadAllText(path)))
							{
								JToken v = pair.Value;
								if (v.Type == JTokenType.Integer)
									s_Values[pair.Key] = (int)v;
								else if (v.Type == JTokenType.Float)
									s_Values[pair.Key] = (float)v;
								else if (v.Type == JTokenType.String)
									s_Values[pair.Key] = (string)v;
							}
						}
						catch (JsonException e)
						{
							Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
						}
					}
				}
				return s_Values;
			}
		}

		static void Write()
		{
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_Values, Formatting.Indented));
		}

		/// <summary>
		/// Each change rewrites the whole file at once, where Unity keeps changes in memory until
		/// Save or quit.
		/// </summary>
		static void Set(string key, object value)
		{
			lock (s_Lock)
			{
				Values[key] = value;
				Write();
			}
		}

		static T Get<T>(string key, T defaultValue)
		{
			lock (s_Lock)
			{
				object value;
				return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
			}
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Get(key, defaultValue);
		}

		// A null string is kept as an empty one.
		public static void SetString(string key, string value)
		{
			Set(key, value ?? "");
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Get(key, defaultValue);
		}

		public static bool HasKey(string key)
		{
			lock (s_Lock)
				return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			lock (s_Lock)
			{
				if (Values.Remove(key))
					Write();
			}
		}

		public static void DeleteAll()
		{
			lock (s_Lock)
			{
				Values.Clear();
				Write();
			}
		}

		// Every change is already on disk.
		public static void Save()
		{
		}

		internal static void ClearCache()
		{
			lock (s_Lock)
				s_Values = null;
		}
	}
}
