// Stand-in for the Unity engine's PlayerPrefs (no Unity runs here): kept in <DataFolder>/playerprefs.json.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static string s_folder = Path.Combine(Path.GetTempPath(), "game-prefs");
        static Store s_store;

        /// <summary>Folder of playerprefs.json; setting it reloads from that folder.</summary>
        public static string DataFolder
        {
            get { return s_folder; }
            set { s_folder = value; s_store = null; }
        }
        static string FilePath { get { return Path.Combine(s_folder, "playerprefs.json"); } }

        static Store Data
        {
            get
            {
                if (s_store == null)
                {
                    s_store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : null;
                    if (s_store == null) s_store = new Store();
                }
                return s_store;
            }
        }

        static void Remove(string key) { Data.ints.Remove(key); Data.strings.Remove(key); }

        /// <summary>
        /// Each setter writes the whole file at once, whereas Unity keeps changes in memory and
        /// writes them on Save or at quit.
        /// </summary>
        public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value ?? ""; Save(); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { int v; return Data.ints.TryGetValue(key, out v) ? v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { string v; return Data.strings.TryGetValue(key, out v) ? v : defaultValue; }
        public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key); }

        public static void Save()
        {
            Directory.CreateDirectory(s_folder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }
    }
}
