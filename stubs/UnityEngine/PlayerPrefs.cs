// Stand-in for UnityEngine.PlayerPrefs: typed key/value store kept as JSON in persistentDataPath/PlayerPrefs.json.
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
        static Store store;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        /// <summary>
        /// Any thread may reach the store here, while Unity's PlayerPrefs may be called only from
        /// the main thread.
        /// </summary>
        static Store S
        {
            get
            {
                if (store != null) return store;
                try { store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : null; }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
                store ??= new Store();
                AppDomain.CurrentDomain.ProcessExit += (s, e) => Save();
                return store;
            }
        }

        static void Drop(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }
        public static void SetInt(string key, int value) { Drop(key); S.ints[key] = value; }
        public static void SetFloat(string key, float value) { Drop(key); S.floats[key] = value; }
        public static void SetString(string key, string value) { Drop(key); S.strings[key] = value ?? ""; }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => S.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key);
        public static void DeleteKey(string key) => Drop(key);
        public static void DeleteAll() => store = new Store();
        public static void Save()
        {
            if (store == null) return;
            try { File.WriteAllText(FilePath, JsonConvert.SerializeObject(store, Formatting.Indented)); }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs not saved: " + e.Message); }
        }
    }
}
