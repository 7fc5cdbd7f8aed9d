// Stand-in for Unity's PlayerPrefs (UnityEngine): a JSON file under Application.persistentDataPath, saved on every Set.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string file;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, object> Data
        {
            get
            {
                // This store reloads whenever Application.persistentDataPath changes, so pointing
                // that path at another folder swaps every stored key, while Unity keeps
                // PlayerPrefs in a platform store that does not follow persistentDataPath.
                if (data == null || file != FilePath)
                {
                    Reload();
                }
                return data;
            }
        }

        internal static void Reload()
        {
            file = FilePath;
            data = new Dictionary<string, object>();
            if (!File.Exists(file))
            {
                return;
            }
            foreach (var p in JObject.Parse(File.ReadAllText(file)).Properties())
            {
                data[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value : (object)(string)p.Value;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        static void Set(string key, object value)
        {
            Data[key] = value;
            Save();
        }

        public static void Save()
        {
            var o = new JObject();
            foreach (var p in Data)
            {
                o[p.Key] = JToken.FromObject(p.Value);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, o.ToString());
        }
    }
}
