// Stand-in for the Unity engine: PlayerPrefs (a JSON file), Resources (JSON assets) and JsonUtility (System.Text.Json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        sealed class Prefs
        {
            /// <summary>
            /// Each type has its own dictionary in this stub, so one key can hold an int, a float
            /// and a string at the same time. In Unity a key holds one value, and setting it with
            /// another type replaces it.
            /// </summary>
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Prefs prefs;
        static string loadedFrom;

        static Prefs Current
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (prefs == null || loadedFrom != file)
                {
                    prefs = File.Exists(file) ? JsonSerializer.Deserialize<Prefs>(File.ReadAllText(file)) : new Prefs();
                    loadedFrom = file;
                }
                return prefs;
            }
        }

        /// <summary>
        /// Every setter writes the whole file at once. Unity keeps changes in memory and writes
        /// them to disk only on PlayerPrefs.Save or when the application quits.
        /// </summary>
        static void Save() => File.WriteAllText(loadedFrom, JsonSerializer.Serialize(prefs));
        internal static void Clear() => prefs = null;

        public static bool HasKey(string key)
        {
            Prefs p = Current;
            return p.ints.ContainsKey(key) || p.floats.ContainsKey(key) || p.strings.ContainsKey(key);
        }

        public static void SetInt(string key, int value)
        {
            Current.ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Current.floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Current.strings[key] = value;
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int v;
            return Current.ints.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            float v;
            return Current.floats.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Current.strings.TryGetValue(key, out v) ? v : defaultValue;
        }
    }

    // An asset is <AppContext.BaseDirectory>/Resources/<path>.json: {"class":"StaticObject","data":{...fields...}}
    // makes that ScriptableObject; any other .json or .txt file there loads as a TextAsset, as in Unity.
    public sealed class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal static void Clear() => loaded.Clear();

        public static Object Load(string path)
        {
            Object asset;
            if (loaded.TryGetValue(path, out asset) && asset != null)
                return asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            file = File.Exists(file + ".json") ? file + ".json" : file + ".txt";
            if (!File.Exists(file))
                return null;
            string text = File.ReadAllText(file);
            asset = file.EndsWith(".json") ? LoadScriptable(text) : null;
            asset = asset ?? new TextAsset(text);
            asset.name = Path.GetFileName(path);
            return loaded[path] = asset;
        }

        static ScriptableObject LoadScriptable(string text)
        {
            using (JsonDocument doc = JsonDocument.Parse(text, JsonUtility.documentOptions))
            {
                JsonElement root = doc.RootElement, cls, data;
                if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("class", out cls) || cls.ValueKind != JsonValueKind.String)
                    return null;
                Type type = null;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    foreach (Type t in Types(a))
                        if (t != null && t.Name == cls.GetString() && typeof(ScriptableObject).IsAssignableFrom(t))
                            type = t;
                if (type == null)
                    return null;
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                if (root.TryGetProperty("data", out data))
                    JsonUtility.FromJsonOverwrite(data.GetRawText(), so);
                return so;
            }
        }

        static Type[] Types(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types;
            }
        }
    }

    // Fields as Unity serializes them: public ones and [SerializeField] private ones, no properties.
    // Reading is lenient as Unity's is: null keeps the field's value, numbers fit any numeric field.
    public sealed class JsonUtility
    {
        internal static readonly JsonDocumentOptions documentOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
        static readonly JsonSerializerOptions options = MakeOptions(false);
        static readonly JsonSerializerOptions pretty = MakeOptions(true);

        static JsonSerializerOptions MakeOptions(bool indented)
        {
            DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(info =>
            {
                if (info.Kind != JsonTypeInfoKind.Object)
                    return;
                info.Properties.Clear();
                foreach (FieldInfo f in Fields(info.Type))
                {
                    FieldInfo field = f;
                    JsonPropertyInfo p = info.CreateJsonPropertyInfo(field.FieldType, field.Name);
                    p.Get = o => field.GetValue(o);
                    info.Properties.Add(p);
                }
            });
            return new JsonSerializerOptions { TypeInfoResolver = resolver, WriteIndented = indented };
        }

        static List<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Cloner.IsSerialized(f))
                        list.Add(f);
            return list;
        }

        public static T FromJson<T>(string json)
        {
            if (typeof(Object).IsAssignableFrom(typeof(T)))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + typeof(T).Name + ".'");
            using (JsonDocument doc = JsonDocument.Parse(json, documentOptions))
                return (T)Read(doc.RootElement, typeof(T), null);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, documentOptions))
                Read(doc.RootElement, objectToOverwrite.GetType(), objectToOverwrite);
        }

        static object Read(JsonElement e, Type t, object existing)
        {
            JsonValueKind k = e.ValueKind;
            if (k == JsonValueKind.Null || typeof(Object).IsAssignableFrom(t) && existing == null)
                return existing;
            if (t == typeof(string))
                return k == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool))
                return k == JsonValueKind.True || k == JsonValueKind.Number && e.GetDouble() != 0 || k == JsonValueKind.String && e.GetString() == "true";
            if (t.IsEnum)
                return k == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive || t == typeof(decimal))
            {
                double d = k == JsonValueKind.String ? double.Parse(e.GetString(), System.Globalization.CultureInfo.InvariantCulture) : e.GetDouble();
                long l;
                if (t == typeof(float) || t == typeof(double) || t == typeof(decimal))
                    return Convert.ChangeType(d, t);
                return Convert.ChangeType(k == JsonValueKind.Number && e.TryGetInt64(out l) ? l : (long)d, t);
            }
            if (k == JsonValueKind.Array)
            {
                Type elem = t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : null;
                if (elem == null)
                    return existing;
                System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elem));
                foreach (JsonElement item in e.EnumerateArray())
                    list.Add(Read(item, elem, null));
                if (!t.IsArray)
                    return list;
                Array arr = Array.CreateInstance(elem, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            if (k != JsonValueKind.Object)
                return existing;
            object o = existing ?? Activator.CreateInstance(t, true);
            Dictionary<string, FieldInfo> fields = new Dictionary<string, FieldInfo>();
            foreach (FieldInfo f in Fields(t))
                fields.TryAdd(f.Name, f);
            foreach (JsonProperty p in e.EnumerateObject())
            {
                FieldInfo f;
                if (fields.TryGetValue(p.Name, out f) && !typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(o, Read(p.Value, f.FieldType, f.FieldType.IsValueType || f.FieldType.IsClass && p.Value.ValueKind == JsonValueKind.Object || p.Value.ValueKind == JsonValueKind.Null ? f.GetValue(o) : null));
            }
            return o;
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => obj == null ? string.Empty : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : options);
    }
}
