// Stands in for UnityEngine.PlayerPrefs: typed key/values kept in memory, read from and written to
// Application.persistentDataPath/prefs.json (read at first use and again when that folder changes; written by Save).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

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

        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        static Store store;
        static string loadedFrom;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "prefs.json"); }
        }

        static Store Prefs
        {
            get
            {
                if (store == null || loadedFrom != Application.persistentDataPath)
                {
                    loadedFrom = Application.persistentDataPath;
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), options) : new Store();
                }
                return store;
            }
        }

        static Store Remove(string key)
        {
            Store s = Prefs;
            s.ints.Remove(key);
            s.floats.Remove(key);
            s.strings.Remove(key);
            return s;
        }

        public static void SetInt(string key, int value)
        {
            Remove(key).ints[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Remove(key).floats[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Remove(key).strings[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Prefs.ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            float value;
            return Prefs.floats.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Prefs.strings.TryGetValue(key, out value) ? value : (defaultValue ?? "");
        }

        public static bool HasKey(string key)
        {
            Store s = Prefs;
            return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            loadedFrom = Application.persistentDataPath;
            store = new Store();
        }

        /// <summary>
        /// Values reach prefs.json only when Save is called, while Unity also writes preferences on
        /// its own when the application quits.
        /// </summary>
        public static void Save()
        {
            Store s = Prefs;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s, options));
        }
    }
}
