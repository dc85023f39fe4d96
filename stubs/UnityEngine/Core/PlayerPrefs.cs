// Stand-in for Unity's UnityEngine.PlayerPrefs: typed key/value pairs kept in PlayerPrefs.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly object s_Lock = new object();
        private static Dictionary<string, object> s_Values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        /// <summary>Drops the cache so the next access reads the file again.</summary>
        internal static void Reload()
        {
            lock (s_Lock) s_Values = null;
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                var values = new Dictionary<string, object>();
                string path = FilePath;
                if (File.Exists(path))
                {
                    try
                    {
                        JObject root = JObject.Parse(File.ReadAllText(path));
                        foreach (var p in root)
                        {
                            if (p.Value.Type == JTokenType.Integer) values[p.Key] = p.Value.Value<int>();
                            else if (p.Value.Type == JTokenType.Float) values[p.Key] = p.Value.Value<float>();
                            else if (p.Value.Type == JTokenType.String) values[p.Key] = p.Value.Value<string>();
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + ex.Message);
                    }
                }
                s_Values = values;
                return values;
            }
        }

        private static void Set(string key, object value)
        {
            lock (s_Lock)
            {
                Values[key] = value;
                Write();
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (s_Lock)
            {
                return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
            }
        }

        private static void Write()
        {
            var root = new JObject();
            foreach (var p in Values)
            {
                if (p.Value is float f) root[p.Key] = new JValue((double)f);
                else root[p.Key] = JToken.FromObject(p.Value);
            }
            string path = FilePath;
            string temp = path + ".tmp";
            File.WriteAllText(temp, root.ToString(Formatting.Indented));
            File.Move(temp, path, true);
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

        public static bool HasKey(string key)
        {
            lock (s_Lock) return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                if (Values.Remove(key)) Write();
            }
        }

        public static void DeleteAll()
        {
            lock (s_Lock)
            {
                Values.Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (s_Lock) Write();
        }
    }
}
