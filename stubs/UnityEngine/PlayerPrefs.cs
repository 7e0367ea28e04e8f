// Stand-in for Unity's PlayerPrefs: kept in memory, persisted as JSON in Application.persistentDataPath on Save and on quit.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static Dictionary<string, object> data;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return data;
                using (var doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                    foreach (var p in doc.RootElement.EnumerateObject())
                    {
                        var v = p.Value.GetProperty("value");
                        switch (p.Value.GetProperty("type").GetString())
                        {
                            case "int": data[p.Name] = v.GetInt32(); break;
                            case "float": data[p.Name] = v.GetSingle(); break;
                            default: data[p.Name] = v.GetString(); break;
                        }
                    }
                return data;
            }
        }

        internal static void Reload() { lock (gate) data = null; }

        static T Get<T>(string key, T defaultValue) { lock (gate) return Data.TryGetValue(key, out var v) && v is T t ? t : defaultValue; }
        static void Set(string key, object value) { lock (gate) Data[key] = value; }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static bool HasKey(string key) { lock (gate) return Data.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (gate) Data.Remove(key); }
        public static void DeleteAll() { lock (gate) Data.Clear(); }

        public static void Save()
        {
            lock (gate)
            {
                if (data == null) return;
                using (var stream = File.Create(FilePath))
                using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (var p in data)
                    {
                        w.WriteStartObject(p.Key);
                        if (p.Value is int i) { w.WriteString("type", "int"); w.WriteNumber("value", i); }
                        else if (p.Value is float f) { w.WriteString("type", "float"); w.WriteNumber("value", f); }
                        else { w.WriteString("type", "string"); w.WriteString("value", (string)p.Value); }
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
            }
        }
    }
}
