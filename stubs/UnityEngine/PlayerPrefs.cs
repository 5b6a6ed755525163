// Stand-in of the Unity engine: PlayerPrefs, kept in a JSON file under
// Application.persistentDataPath so that a later run reads what an earlier one wrote.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.json";
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

		/// Loads the file on first use, and again when persistentDataPath points elsewhere.
		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (values != null && loadedFrom == path) return values;
				values = new Dictionary<string, object>();
				loadedFrom = path;
				if (File.Exists(path))
				{
					using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
					{
						foreach (JsonProperty p in doc.RootElement.EnumerateObject())
						{
							if (p.Value.ValueKind == JsonValueKind.Number) values[p.Name] = p.Value.GetInt32();
							else values[p.Name] = p.Value.GetString();
						}
					}
				}
				return values;
			}
		}

		/// <summary>
		/// Each setter, and DeleteKey and DeleteAll, rewrites the whole file at once; Unity keeps
		/// changes in memory and writes them to disk on Save or when the application quits.
		/// </summary>
		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static void SetString(string key, string value) { Values[key] = value; Save(); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }

		public static void Save()
		{
			Dictionary<string, object> v = Values;
			Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
			File.WriteAllText(loadedFrom, JsonSerializer.Serialize(v));
		}
	}
}
