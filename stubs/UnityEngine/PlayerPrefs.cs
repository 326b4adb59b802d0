// Plain stand-in for Unity's PlayerPrefs: kept in <EngineLoop.DataPath>/PlayerPrefs.json ({"ints":{},"floats":{},"strings":{}})
// so progress survives a restart; every Set writes the file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		// value: int, float or string
		static Dictionary<string, object> s_values;
		static string s_loadedFrom;

		static string FilePath { get { return Path.Combine(EngineLoop.DataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values == null || s_loadedFrom != FilePath) Load();
				return s_values;
			}
		}

		internal static void Reload() { s_values = null; }

		static void Load()
		{
			s_values = new Dictionary<string, object>();
			s_loadedFrom = FilePath;
			try
			{
				if (!File.Exists(s_loadedFrom)) return;
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(s_loadedFrom)))
				{
					JsonElement root = doc.RootElement, m;
					if (root.TryGetProperty("ints", out m))
						foreach (JsonProperty p in m.EnumerateObject()) s_values[p.Name] = p.Value.GetInt32();
					if (root.TryGetProperty("floats", out m))
						foreach (JsonProperty p in m.EnumerateObject()) s_values[p.Name] = (float)p.Value.GetDouble();
					if (root.TryGetProperty("strings", out m))
						foreach (JsonProperty p in m.EnumerateObject()) s_values[p.Name] = p.Value.GetString();
				}
			}
			catch (Exception e)
			{
				Console.Out.WriteLine("[Warning] PlayerPrefs file unreadable (" + e.Message + "); starting empty");
			}
		}

		public static void Save()
		{
			Dictionary<string, object> vals = Values;
			try
			{
				Directory.CreateDirectory(EngineLoop.DataPath);
				using (MemoryStream ms = new MemoryStream())
				{
					using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
					{
						w.WriteStartObject();
						foreach (string section in new[] { "ints", "floats", "strings" })
						{
							w.WriteStartObject(section);
							foreach (KeyValuePair<string, object> kv in vals)
							{
								if (section == "ints" && kv.Value is int) w.WriteNumber(kv.Key, (int)kv.Value);
								else if (section == "floats" && kv.Value is float) w.WriteNumber(kv.Key, (double)(float)kv.Value);
								else if (section == "strings" && kv.Value is string) w.WriteString(kv.Key, (string)kv.Value);
							}
							w.WriteEndObject();
						}
						w.WriteEndObject();
					}
					string tmp = FilePath + ".tmp";
					File.WriteAllBytes(tmp, ms.ToArray());
					File.Move(tmp, FilePath, true);
				}
			}
			catch (Exception e)
			{
				Console.Out.WriteLine("[Warning] PlayerPrefs could not be saved: " + e.Message);
			}
		}

		static void Set(string key, object value)
		{
			if (key == null) throw new ArgumentNullException("key");
			Values[key] = value;
			Save();
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return key != null && Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return key != null && Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			object v;
			return key != null && Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}
	}
}
