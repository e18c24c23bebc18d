// Stand-in for Unity's PlayerPrefs (UnityEngine): a key/value store in memory, loaded on first use from one
// file and written to it by Save(). The file is $UNITY_PLAYERPREFS_PATH, else ~/.unity-playerprefs/prefs.txt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        static Dictionary<string, object> sValues;

        static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_PATH");
                if (!string.IsNullOrEmpty(path)) return path;
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity-playerprefs", "prefs.txt");
            }
        }

        // The file is a JSON object of key to "i:", "f:" or "s:" followed by the value.
        static Dictionary<string, object> Values
        {
            get
            {
                if (sValues != null) return sValues;
                sValues = new Dictionary<string, object>();
                // An empty file holds no saves.
                string text = File.Exists(FilePath) ? File.ReadAllText(FilePath) : "";
                if (text.Trim() != "")
                {
                    var saved = JsonSerializer.Deserialize<Dictionary<string, string>>(text);
                    foreach (var entry in saved)
                    {
                        string v = entry.Value.Substring(2);
                        switch (entry.Value[0])
                        {
                            case 'i': sValues[entry.Key] = int.Parse(v, CultureInfo.InvariantCulture); break;
                            case 'f': sValues[entry.Key] = float.Parse(v, CultureInfo.InvariantCulture); break;
                            default: sValues[entry.Key] = v; break;
                        }
                    }
                }
                return sValues;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }

        public static void DeleteAll() { Values.Clear(); }

        /// <summary>
        /// Only this call writes the file; Unity also writes preferences to disk when the
        /// application quits.
        /// </summary>
        public static void Save()
        {
            var saved = new Dictionary<string, string>();
            foreach (var entry in Values)
            {
                string tag = entry.Value is int ? "i:" : entry.Value is float ? "f:" : "s:";
                saved[entry.Key] = tag + Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(saved));
        }
    }
}
