// Stand-in for UnityEngine's PlayerPrefs, JsonUtility and Resources (Unity is not on this machine).
// PlayerPrefs: a JSON file at PlayerPrefs.FilePath (env PLAYERPREFS_PATH, else playerprefs.json in the current
// directory; an empty file holds no prefs), read lazily (again after FilePath is set) and written on every change.
// JsonUtility: Unity's rules: public and [SerializeField] fields of [Serializable] classes, lists, arrays,
// enums as numbers; no properties, dictionaries or Nullable.
// Resources.LoadAll<Sprite>(path): one Sprite per file in <Resources.Root>/<path>/, named as the file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string path = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.json";
        static Dictionary<string, JsonElement> store;

        public static string FilePath { get => path; set { path = value; store = null; } }

        static Dictionary<string, JsonElement> Store()
        {
            if (store == null)
                store = File.Exists(path) && new FileInfo(path).Length > 0 ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) : new Dictionary<string, JsonElement>();
            return store;
        }

        static void Set(string key, object value)
        {
            Store()[key] = JsonSerializer.SerializeToElement(value);
            // The whole file is rewritten at once, unlike Unity, which keeps changes in memory
            // until PlayerPrefs.Save or quit.
            File.WriteAllText(path, JsonSerializer.Serialize(store));
        }

        public static bool HasKey(string key) => Store().ContainsKey(key);
        public static void DeleteKey(string key) { if (Store().Remove(key)) File.WriteAllText(path, JsonSerializer.Serialize(store)); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0)
            => Store().TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out var i) ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "")
            => Store().TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => obj == null ? "" : Write(obj, 0).ToJsonString();

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return default;
            JsonNode node;
            try { node = JsonNode.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            if (!(node is JsonObject)) throw new ArgumentException("JSON must represent an object type.");
            return (T)Read(node, typeof(T), 0);
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var list = new List<FieldInfo>();
            for (; t != null && t != typeof(object); t = t.BaseType)
                list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly && Supported(f.FieldType)));
            return list;
        }

        static bool IsList(Type t) => t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
        static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        static bool Supported(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (IsList(t)) return !IsList(ElementType(t)) && Supported(ElementType(t));
            // A field whose type derives from UnityEngine.Object is skipped here, so it is neither
            // written nor read, while Unity's JsonUtility writes such a reference as an instance
            // ID.
            if (Nullable.GetUnderlyingType(t) != null || typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
        }

        static JsonNode Write(object v, int depth)
        {
            switch (v)
            {
                case null: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case Enum e: return JsonValue.Create(Convert.ToInt64(e));
                case float f: return JsonValue.Create(f);
                case double d: return JsonValue.Create(d);
                case IConvertible c when v.GetType().IsPrimitive:
                    return v is char ch ? JsonValue.Create(ch.ToString()) : JsonValue.Create(c.ToDecimal(CultureInfo.InvariantCulture));
                case IList list:
                    var arr = new JsonArray();
                    foreach (var item in list) arr.Add(Write(item, depth + 1) ?? Write(Activator.CreateInstance(ElementType(v.GetType())), depth + 1));
                    return arr;
            }
            var obj = new JsonObject();
            if (depth > 10) return obj;
            foreach (var f in Fields(v.GetType()))
            {
                var fv = f.GetValue(v);
                // Unity writes a null serializable object as a default one (and null strings as "").
                if (fv == null) fv = f.FieldType == typeof(string) ? "" : IsList(f.FieldType) ? Array.CreateInstance(ElementType(f.FieldType), 0) : Activator.CreateInstance(f.FieldType, true);
                obj[f.Name] = Write(fv, depth + 1);
            }
            return obj;
        }

        static object Read(JsonNode node, Type t, int depth)
        {
            if (node == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
            if (t == typeof(bool)) return node.GetValueKind() == JsonValueKind.True;
            if (t.IsEnum) return Enum.ToObject(t, node.GetValue<long>());
            if (t.IsPrimitive) return Convert.ChangeType(node.GetValue<double>(), t, CultureInfo.InvariantCulture);
            if (IsList(t))
            {
                var items = node.AsArray().Select(n => Read(n, ElementType(t), depth + 1)).ToList();
                if (t.IsArray) { var a = Array.CreateInstance(t.GetElementType(), items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
                var l = (IList)Activator.CreateInstance(t);
                foreach (var i in items) l.Add(i);
                return l;
            }
            var obj = Activator.CreateInstance(t, true);
            if (node is JsonObject jo && depth <= 10)
                foreach (var f in Fields(t))
                    if (jo.TryGetPropertyValue(f.Name, out var fn)) f.SetValue(obj, Read(fn, f.FieldType, depth + 1));
            return obj;
        }
    }

    public static class Resources
    {
        static string root;

        // The first src/Resources found walking up from the current directory, then from the app's directory.
        public static string Root
        {
            get
            {
                if (root != null) return root;
                foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources"))) return root = Path.Combine(d.FullName, "src", "Resources");
                return null;
            }
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Root == null ? null : Path.Combine(Root, path);
            if (dir == null || !Directory.Exists(dir)) return new T[0];
            // Every file becomes a Sprite with only its name and no image. Asking for any T that a
            // Sprite cannot be cast to fails with an InvalidCastException, while Unity loads
            // assets of the requested type.
            return Directory.GetFiles(dir).Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal)
                .Select(n => (T)(Object)new Sprite(n)).ToArray();
        }
    }
}
