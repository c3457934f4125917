// Stands in for UnityEngine.PlayerPrefs: a key/value store (int, float, string) kept in
// <persistentDataPath>/PlayerPrefs.json. The file is read on first use and written by Save() and when the app quits.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.json";
		static Dictionary<string, object> s_Values;
		static string s_Path;

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null) Load();
				return s_Values;
			}
		}

		static void Load()
		{
			s_Values = new Dictionary<string, object>();
			s_Path = Path.Combine(Application.persistentDataPath, FileName);
			if (!File.Exists(s_Path)) return;
			try
			{
				var root = JObject.Parse(File.ReadAllText(s_Path));
				foreach (var p in root.Properties())
				{
					switch (p.Value.Type)
					{
						case JTokenType.Integer: s_Values[p.Name] = (int)(long)p.Value; break;
						case JTokenType.Float: s_Values[p.Name] = (float)(double)p.Value; break;
						case JTokenType.String: s_Values[p.Name] = (string)p.Value; break;
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs: could not read " + s_Path + ": " + e.Message);
			}
		}

		public static void Save()
		{
			if (s_Values == null) return;
			var root = new JObject();
			foreach (var kv in s_Values)
			{
				if (kv.Value is int) root[kv.Key] = new JValue((long)(int)kv.Value);
				else if (kv.Value is float) root[kv.Key] = new JValue((double)(float)kv.Value);
				else root[kv.Key] = new JValue((string)kv.Value);
			}
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(s_Path));
				File.WriteAllText(s_Path, root.ToString(Formatting.Indented));
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs: could not write " + s_Path + ": " + e.Message);
			}
		}

		internal static void DropCache()
		{
			s_Values = null;
			s_Path = null;
		}

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
	}
}
