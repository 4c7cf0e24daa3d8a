// Stand-in for the Unity engine (UnityEngine.dll): PlayerPrefs kept in memory and in PlayerPrefs.json under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
    public sealed class PlayerPrefs {
        private class Store {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }
        private static Store _store = new Store();

        private static string FilePath {
            get { return string.IsNullOrEmpty(Application.persistentDataPath) ? null : Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }
        internal static void Load() {
            string path = FilePath;
            _store = path != null && File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
        }
        internal static void Clear() { _store = new Store(); }

        /// <summary>
        /// Save writes nothing when persistentDataPath is empty, so the prefs then last only in
        /// memory, unlike Unity, which keeps them in its own platform store and not in a file under
        /// persistentDataPath.
        /// </summary>
        public static void Save() {
            string path = FilePath;
            if (path != null) File.WriteAllText(path, JsonSerializer.Serialize(_store));
        }

        public static void SetInt(string key, int value) { DeleteKey(key); _store.Ints[key] = value; }
        public static void SetFloat(string key, float value) { DeleteKey(key); _store.Floats[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); _store.Strings[key] = value; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return _store.Ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return _store.Floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return _store.Strings.TryGetValue(key, out string v) ? v : defaultValue; }
        public static bool HasKey(string key) { return _store.Ints.ContainsKey(key) || _store.Floats.ContainsKey(key) || _store.Strings.ContainsKey(key); }
        public static void DeleteKey(string key) { _store.Ints.Remove(key); _store.Floats.Remove(key); _store.Strings.Remove(key); }
        public static void DeleteAll() { _store = new Store(); }
    }
}
