// Stand-in for UnityEngine.PlayerPrefs (Unity engine): a JSON file (GAME_PREFS_FILE, default prefs.json), written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static string s_Path;

		// Read lazily on first use; Reload drops the cache so the next use reads the file again.
		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null)
				{
					Load();
				}
				return s_Values;
			}
		}

		static void Load()
		{
			string path = Environment.GetEnvironmentVariable("GAME_PREFS_FILE");
			s_Path = Path.GetFullPath(string.IsNullOrEmpty(path) ? "prefs.json" : path);
			s_Values = new Dictionary<string, object>();
			if (!File.Exists(s_Path))
			{
				return;
			}
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(s_Path)))
			{
				foreach (JsonProperty section in doc.RootElement.EnumerateObject())
				{
					foreach (JsonProperty entry in section.Value.EnumerateObject())
					{
						s_Values[entry.Name] = section.Name == "int" ? entry.Value.GetInt32()
							: section.Name == "float" ? entry.Value.GetSingle()
							: (object)entry.Value.GetString();
					}
				}
			}
		}

		internal static void Reload()
		{
			s_Values = null;
		}

		// {"int": {...}, "float": {...}, "string": {...}}, keys sorted.
		public static void Save()
		{
			Dictionary<string, object> values = Values;
			string dir = Path.GetDirectoryName(s_Path);
			if (!string.IsNullOrEmpty(dir))
			{
				Directory.CreateDirectory(dir);
			}
			using (FileStream stream = File.Create(s_Path))
			using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			{
				w.WriteStartObject();
				foreach (string section in new[] { "int", "float", "string" })
				{
					w.WriteStartObject(section);
					foreach (KeyValuePair<string, object> pair in values.OrderBy(p => p.Key, StringComparer.Ordinal))
					{
						if (pair.Value is int i && section == "int")
						{
							w.WriteNumber(pair.Key, i);
						}
						else if (pair.Value is float f && section == "float")
						{
							w.WriteNumber(pair.Key, f);
						}
						else if (pair.Value is string s && section == "string")
						{
							w.WriteString(pair.Key, s);
						}
					}
					w.WriteEndObject();
				}
				w.WriteEndObject();
			}
		}

		/// <summary>
		/// Every set, and every delete that removes a key, rewrites the whole file at once, unlike
		/// Unity, which keeps changes in memory until Save is called or the application quits.
		/// </summary>
		static void Set(string key, object value)
		{
			Values[key] = value;
			Save();
		}

		static T Get<T>(string key, T defaultValue)
		{
			return Values.TryGetValue(key, out object value) && value is T t ? t : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
			{
				Save();
			}
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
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
	}
}
