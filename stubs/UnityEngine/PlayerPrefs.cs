// Stands in for Unity's UnityEngine.PlayerPrefs: a JSON file in persistentDataPath, written on each change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> s_Prefs;

        private static string _File { get { return Path.Combine(EngineHost.PersistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, object> _Prefs
        {
            get
            {
                if (s_Prefs == null)
                {
                    s_Prefs = new Dictionary<string, object>();
                    if (File.Exists(_File))
                    {
                        Dictionary<string, object> read = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(_File));
                        foreach (KeyValuePair<string, object> pair in read)
                        {
                            object v = pair.Value;
                            if (v is long)
                            {
                                v = (int)(long)v;
                            }
                            else if (v is double)
                            {
                                v = (float)(double)v;
                            }
                            s_Prefs[pair.Key] = v;
                        }
                    }
                }
                return s_Prefs;
            }
        }

        private static void _Set(string key, object value)
        {
            _Prefs[key] = value;
            // Unity writes preferences to disk only on Save or at quit; this stub rewrites the
            // whole file on every set.
            Save();
        }

        private static T _Get<T>(string key, T defaultValue)
        {
            object v;
            return _Prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static void SetInt(string key, int value) { _Set(key, value); }
        public static void SetString(string key, string value) { _Set(key, value); }

        public static int GetInt(string key) { return _Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return _Get(key, defaultValue); }
        public static float GetFloat(string key) { return _Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return _Get(key, defaultValue); }
        public static string GetString(string key) { return _Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return _Get(key, defaultValue); }

        public static bool HasKey(string key) { return _Prefs.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (_Prefs.Remove(key))
            {
                Save();
            }
        }

        public static void Save()
        {
            File.WriteAllText(_File, JsonConvert.SerializeObject(_Prefs, Formatting.Indented));
        }
    }
}
