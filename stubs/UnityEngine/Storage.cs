// Stand-in for UnityEngine.PlayerPrefs (a JSON file), Resources (blank placeholders) and JsonUtility (Newtonsoft.Json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string path;
        static JObject data;
        static DateTime stamp;

        public static string FilePath
        {
            get => path ??= Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.json";
            set { path = value; data = null; }
        }

        static JObject Data
        {
            get
            {
                var t = File.Exists(FilePath) ? File.GetLastWriteTimeUtc(FilePath) : DateTime.MinValue;
                if (data == null || t != stamp)
                {
                    var text = t == DateTime.MinValue ? "" : File.ReadAllText(FilePath);
                    data = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
                    stamp = t;
                }
                return data;
            }
        }

        /// <summary>
        /// Each set rewrites the whole file at once, while Unity keeps changes in memory until Save
        /// or a clean quit.
        /// </summary>
        static void Set(string key, JToken value)
        {
            Data[key] = value;
            Save();
        }

        static JToken Get(string key, JTokenType type) => Data.TryGetValue(key, out var v) && v.Type == type ? v : null;

        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Get(key, JTokenType.Integer)?.Value<int>() ?? defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, JTokenType.Float)?.Value<float>() ?? defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, JTokenType.String)?.Value<string>() ?? defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Data.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            Data.RemoveAll();
            Save();
        }

        public static void Save()
        {
            var d = Data;
            var dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, d.ToString(Formatting.Indented));
            stamp = File.GetLastWriteTimeUtc(FilePath);
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<(string, Type), object> cache = new Dictionary<(string, Type), object>();

        // The sprite sheets whose sprites the code looks for by name: the names the start gives them. Any other sheet
        // holds 100 blank sprites named after it.
        public static readonly Dictionary<string, string[]> Sheets = new Dictionary<string, string[]>();

        public static Object Load(string path) => Load<GameObject>(path);

        /// <summary>
        /// Any path gives a cached blank object named after its last segment and never null, where
        /// Unity returns null for a missing asset.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (!cache.TryGetValue((path, typeof(T)), out var asset))
                cache[(path, typeof(T))] = asset = Blank(typeof(T), path.Split('/').Last());
            return (T)asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            if (!cache.TryGetValue((path, typeof(T[])), out var assets))
            {
                var n = path.Split('/').Last();
                var names = Sheets.TryGetValue(path, out var sheet) ? sheet : Enumerable.Range(0, 100).Select(i => n + "_" + i).ToArray();
                cache[(path, typeof(T[]))] = assets = names.Select(name => (T)Blank(typeof(T), name)).ToArray();
            }
            return (T[])assets;
        }

        static Object Blank(Type type, string name)
        {
            if (type == typeof(GameObject) || type == typeof(Object)) return new GameObject(name, true, true);
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft also fills public properties and dictionaries, which Unity's JsonUtility
        /// skips.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}
