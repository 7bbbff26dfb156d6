// Stand-in for Unity's PlayerPrefs: one JSON file, path from the GAME_PREFS environment variable
// (default playerprefs.json in the working directory), written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}

		static Store _store;
		static string _path;

		static string FilePath
		{
			get { return Environment.GetEnvironmentVariable("GAME_PREFS") ?? "playerprefs.json"; }
		}

		static Store Data
		{
			get
			{
				if (_store == null || _path != FilePath)
				{
					_path = FilePath;
					_store = File.Exists(_path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(_path)) : new Store();
				}
				return _store;
			}
		}

		static void Write() { File.WriteAllText(_path, JsonConvert.SerializeObject(_store, Formatting.Indented)); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			int v;
			return Data.ints.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			float v;
			return Data.floats.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string v;
			return Data.strings.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Data.ints[key] = value;
			Write();
		}

		public static void SetFloat(string key, float value)
		{
			Data.floats[key] = value;
			Write();
		}

		public static void SetString(string key, string value)
		{
			Data.strings[key] = value;
			Write();
		}

		public static void DeleteKey(string key)
		{
			Data.ints.Remove(key);
			Data.floats.Remove(key);
			Data.strings.Remove(key);
			Write();
		}

		/// <summary>Drops the cached copy (the file is read again on next use).</summary>
		public static void Reload() { _store = null; }
	}
}
