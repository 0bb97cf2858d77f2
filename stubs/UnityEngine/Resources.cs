// Stand-in for the engine's Resources, TextAsset and AssetBundle (UnityEngine): text assets and
// ScriptableObject data are read from files under <AppContext.BaseDirectory>/Resources; prefabs,
// sprites and scenes are engine assets that are not shipped, so loading them answers null.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_Bytes;

		internal TextAsset(string name, byte[] bytes)
		{
			m_Name = name;
			m_Bytes = bytes;
		}

		public string text
		{
			get { return new System.Text.UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF'); }
		}
	}

	public static class Resources
	{
		static readonly string[] s_TextExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml" };
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		static string Find(string path, string[] extensions)
		{
			string root = Path.Combine(AppContext.BaseDirectory, "Resources");
			foreach (string ext in extensions)
			{
				string file = Path.Combine(root, path + ext);
				if (File.Exists(file))
					return file;
			}
			return null;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + ":" + path;
			lock (s_Loaded)
			{
				Object asset;
				if (s_Loaded.TryGetValue(key, out asset) && Object.IsAlive(asset))
					return asset;
				asset = null;
				if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(TextAsset))
				{
					string file = Find(path, s_TextExtensions);
					if (file != null)
						asset = new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
				}
				else if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && !systemTypeInstance.IsAbstract)
				{
					string file = Find(path, new string[] { ".json" });
					if (file != null)
					{
						ScriptableObject so = ScriptableObject.CreateInstance(systemTypeInstance);
						so.m_Name = Path.GetFileName(path);
						JsonConvert.PopulateObject(File.ReadAllText(file), so);
						asset = so;
					}
				}
				if (asset != null)
					s_Loaded[key] = asset;
				return asset;
			}
		}
	}

	// No asset bundle can be downloaded in this stand-in, so none is ever made; this holds the calls only.
	public class AssetBundle : Object
	{
		public string[] GetAllAssetNames()
		{
			return new string[0];
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return null;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			m_Destroyed = true;
		}
	}
}
