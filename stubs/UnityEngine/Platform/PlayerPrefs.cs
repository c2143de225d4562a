// Stand-in for Unity: UnityEngine.PlayerPrefs, kept in playerprefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string loadedFrom;

		// Read again whenever persistentDataPath points at another folder.
		static Dictionary<string, object> Prefs
		{
			get
			{
				string path = FilePath;
				if (path != loadedFrom)
				{
					loadedFrom = path;
					prefs = new Dictionary<string, object>();
					if (File.Exists(path))
						using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
							foreach (JsonProperty p in doc.RootElement.EnumerateObject())
								prefs[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : p.Value.GetString();
				}
				return prefs;
			}
		}

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		public static int GetInt(string key, int defaultValue) { return Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key, string defaultValue) { return Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		/// <summary>
		/// In this stub each set writes the file at once. Unity writes to disk only on Save or when
		/// the application quits.
		/// </summary>
		public static void SetInt(string key, int value) { Prefs[key] = value; Save(); }
		public static void SetString(string key, string value) { Prefs[key] = value; Save(); }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs)); }
	}
}
