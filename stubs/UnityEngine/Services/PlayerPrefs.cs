// Stand-in for UnityEngine.PlayerPrefs: int/float/string values kept in a JSON file at PlayerPrefs.FilePath, loaded lazily, written by Save().
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private sealed class Store
		{
			public Dictionary<string, int> ints { get; set; }
			public Dictionary<string, float> floats { get; set; }
			public Dictionary<string, string> strings { get; set; }
		}

		private static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions
		{
			WriteIndented = true,
			NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
		};

		private static readonly object s_Lock = new object();
		private static string s_FilePath;
		private static Dictionary<string, object> s_Values;

		// Where the prefs live. Default: environment variable UNITY_PLAYERPREFS, else "PlayerPrefs.txt" in the working folder.
		// Setting it drops the values in memory; the new file is read on next use.
		public static string FilePath
		{
			get
			{
				lock (s_Lock)
				{
					if (s_FilePath == null)
					{
						string env = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
						s_FilePath = Path.GetFullPath(string.IsNullOrEmpty(env) ? "PlayerPrefs.txt" : env);
					}
					return s_FilePath;
				}
			}
			set
			{
				lock (s_Lock)
				{
					s_FilePath = value == null ? null : Path.GetFullPath(value);
					s_Values = null;
				}
			}
		}

		private static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null)
					s_Values = Load(FilePath);
				return s_Values;
			}
		}

		private static Dictionary<string, object> Load(string path)
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			if (!File.Exists(path))
				return values;
			try
			{
				Store store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), s_Json);
				if (store != null)
				{
					if (store.ints != null)
						foreach (KeyValuePair<string, int> kv in store.ints) values[kv.Key] = kv.Value;
					if (store.floats != null)
						foreach (KeyValuePair<string, float> kv in store.floats) values[kv.Key] = kv.Value;
					if (store.strings != null)
						foreach (KeyValuePair<string, string> kv in store.strings) values[kv.Key] = kv.Value;
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
			}
			return values;
		}

		public static void Save()
		{
			lock (s_Lock)
			{
				Store store = new Store
				{
					ints = new Dictionary<string, int>(),
					floats = new Dictionary<string, float>(),
					strings = new Dictionary<string, string>(),
				};
				foreach (KeyValuePair<string, object> kv in Values)
				{
					if (kv.Value is int)
						store.ints[kv.Key] = (int)kv.Value;
					else if (kv.Value is float)
						store.floats[kv.Key] = (float)kv.Value;
					else
						store.strings[kv.Key] = (string)kv.Value;
				}
				string path = FilePath;
				string dir = Path.GetDirectoryName(path);
				if (!string.IsNullOrEmpty(dir))
					Directory.CreateDirectory(dir);
				File.WriteAllText(path, JsonSerializer.Serialize(store, s_Json));
			}
		}

		private static T Get<T>(string key, T defaultValue)
		{
			lock (s_Lock)
			{
				object v;
				if (key != null && Values.TryGetValue(key, out v) && v is T)
					return (T)v;
				return defaultValue;
			}
		}

		private static void Set(string key, object value)
		{
			if (key == null)
				throw new ArgumentNullException("key");
			lock (s_Lock)
			{
				Values[key] = value;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Get(key, defaultValue);
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Get(key, defaultValue);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Get(key, defaultValue);
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value ?? "");
		}

		// Like Unity: removes every key from memory; Save() writes the empty set.
		public static void DeleteAll()
		{
			lock (s_Lock)
			{
				Values.Clear();
			}
		}
	}
}
