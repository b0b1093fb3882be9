// Stand-in for Unity's serializer: which fields are serialized, the defaults it gives them
// (never-null serializable classes, empty arrays and lists, empty strings), copies for
// Instantiate, and JSON for Resources and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    internal static class Serializer
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, FieldInfo[]> Cache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (Cache.TryGetValue(type, out var found)) return found;
            var list = new List<FieldInfo>();
            for (var t = type; t is not null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                list.InsertRange(0, t.GetFields(Flags).Where(f =>
                    !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                    && IsSerializable(f.FieldType)));
            }
            return Cache[type] = list.ToArray();
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (IsList(t)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || IsUnity(t);
        }

        private static bool IsUnity(Type t) => t.Namespace is not null && t.Namespace.StartsWith("UnityEngine");

        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        private static bool IsPlainClass(Type t) =>
            t.IsClass && t != typeof(string) && !t.IsArray && !IsList(t) && !typeof(Object).IsAssignableFrom(t);

        /// <summary>What the inspector's deserialization leaves in a new object's serialized fields.</summary>
        internal static void InitDefaults(object target, int depth = 0)
        {
            // Nesting stops below depth 7 here, while Unity's serializer goes down to a depth of
            // 10.
            if (depth > 7) return;
            foreach (var f in Fields(target.GetType()))
            {
                var value = f.GetValue(target);
                var t = f.FieldType;
                if (value is null)
                {
                    if (t == typeof(string)) f.SetValue(target, "");
                    else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                    else if (IsList(t) || IsPlainClass(t) && t.GetConstructor(Type.EmptyTypes) is not null)
                    {
                        value = Activator.CreateInstance(t);
                        f.SetValue(target, value);
                    }
                }
                if (value is not null && IsPlainClass(t) && !IsUnity(t))
                    InitDefaults(value, depth + 1);
                else if (value is not null && t.IsValueType && !t.IsPrimitive && !t.IsEnum && !IsUnity(t))
                {
                    InitDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        /// <summary>Copies serialized values as Instantiate does; references go through map.</summary>
        internal static void Copy(object from, object to, Func<Object, Object> map)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, Clone(f.GetValue(from), f.FieldType, map));
        }

        private static object Clone(object value, Type type, Func<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map(o);
                case string: return value;
                case Array a:
                {
                    var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) copy.SetValue(Clone(a.GetValue(i), a.GetType().GetElementType(), map), i);
                    return copy;
                }
                case IList l when IsList(value.GetType()):
                {
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    var et = value.GetType().GetGenericArguments()[0];
                    foreach (var item in l) copy.Add(Clone(item, et, map));
                    return copy;
                }
            }
            var vt = value.GetType();
            if (vt.IsPrimitive || vt.IsEnum || IsUnity(vt) && vt.IsValueType) return value;
            if (IsUnity(vt) && !vt.IsDefined(typeof(SerializableAttribute), false))
                return value;
            var clone = vt.IsValueType ? value : Activator.CreateInstance(vt, true);
            Copy(value, clone, map);
            return clone;
        }

        #region JSON

        internal static object Read(Type type, JsonNode json)
        {
            if (json is null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return json.GetValue<string>();
            if (type == typeof(bool)) return json.GetValue<bool>();
            if (type.IsEnum)
            {
                return json is JsonValue v && v.TryGetValue(out string s)
                    ? Enum.Parse(type, s)
                    : Enum.ToObject(type, json.GetValue<long>());
            }
            if (type.IsPrimitive) return Convert.ChangeType(json.GetValue<double>(), type);
            if (typeof(Object).IsAssignableFrom(type))
                return json is JsonValue ? Resources.Load(json.GetValue<string>(), type) : ReadAsset(type, (JsonObject)json);
            // Colors and vectors are also read from JSON arrays here, while Unity's JsonUtility
            // reads them only as objects with named fields.
            if (type == typeof(Color) && json is JsonArray c)
                return new Color((float)c[0], (float)c[1], (float)c[2], c.Count > 3 ? (float)c[3] : 1f);
            if (type == typeof(Vector2) && json is JsonArray v2) return new Vector2((float)v2[0], (float)v2[1]);
            if (type == typeof(Vector3) && json is JsonArray v3)
                return new Vector3((float)v3[0], (float)v3[1], v3.Count > 2 ? (float)v3[2] : 0f);
            if (type == typeof(LayerMask) && json is JsonValue) return new LayerMask(json.GetValue<int>());
            if (type.IsArray || IsList(type))
            {
                var et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = ((JsonArray)json).Select(n => Read(et, n)).ToArray();
                if (type.IsArray)
                {
                    var a = Array.CreateInstance(et, items.Length);
                    Array.Copy(items, a, items.Length);
                    return a;
                }
                var l = (IList)Activator.CreateInstance(type);
                foreach (var i in items) l.Add(i);
                return l;
            }
            var target = Activator.CreateInstance(ConcreteType(type, json), true);
            Fill(target, (JsonObject)json);
            return target;
        }

        private static Type ConcreteType(Type type, JsonNode json)
        {
            var name = json is JsonObject o && o["$type"] is JsonNode n ? n.GetValue<string>() : null;
            if (name is null) return type;
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetTypes().FirstOrDefault(t => t.Name == name || t.FullName == name))
                .FirstOrDefault(t => t is not null) ?? throw new InvalidDataException($"Unknown type {name}");
        }

        /// <summary>An asset written inline: a ScriptableObject of the given or "$type" type.</summary>
        internal static Object ReadAsset(Type type, JsonObject json)
        {
            var so = ScriptableObject.CreateInstance(ConcreteType(type, json));
            if (json["name"] is JsonNode n) so.name = n.GetValue<string>();
            Fill(so, json);
            return so;
        }

        internal static void Fill(object target, JsonObject json)
        {
            foreach (var f in Fields(target.GetType()))
            {
                // An auto-property's backing field is looked up under the bare property name here,
                // while Unity's JsonUtility keys it by the full backing-field name.
                var key = f.Name.StartsWith("<") ? f.Name.Substring(1, f.Name.IndexOf('>') - 1) : f.Name;
                if (json.TryGetPropertyValue(key, out var node)) f.SetValue(target, Read(f.FieldType, node));
            }
        }

        internal static JsonNode Write(object value)
        {
            switch (value)
            {
                case null: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case Enum e: return JsonValue.Create(Convert.ToInt64(e));
                // A Unity object reference is written as its name here, while Unity's JsonUtility
                // writes an instanceID for it.
                case Object o: return JsonValue.Create(o.name);
                case IEnumerable list: return new JsonArray(list.Cast<object>().Select(Write).ToArray());
            }
            if (value.GetType().IsPrimitive) return JsonValue.Create(Convert.ToDouble(value));
            var obj = new JsonObject();
            foreach (var f in Fields(value.GetType())) obj[f.Name] = Write(f.GetValue(value));
            return obj;
        }

        #endregion
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            Serializer.Write(obj).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
        /// <summary>
        /// A ScriptableObject type is created and filled here, while Unity's FromJson throws an
        /// ArgumentException for new instances of ScriptableObject or MonoBehaviour types and
        /// leaves that to FromJsonOverwrite.
        /// </summary>
        public static T FromJson<T>(string json) => (T)Serializer.Read(typeof(T), JsonNode.Parse(json));
        public static void FromJsonOverwrite(string json, object objectToOverwrite) =>
            Serializer.Fill(objectToOverwrite, (JsonObject)JsonNode.Parse(json));
    }

    /// <summary>
    /// Assets by path under the build output's Resources folder: a ScriptableObject from
    /// &lt;path&gt;.json, or any type with a static FromJson(string) from the file of that name.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (Loaded.TryGetValue(path, out var cached) && cached) return type.IsInstanceOfType(cached) ? cached : null;
            var dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            var file = Directory.Exists(dir)
                ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f.EndsWith(".json") ? 0 : 1).FirstOrDefault()
                : null;
            if (file is null) return null;
            var text = File.ReadAllText(file);
            var fromJson = type.GetMethod("FromJson", BindingFlags.Public | BindingFlags.Static, new[] { typeof(string) });
            Object asset;
            if (fromJson is not null && !type.IsAbstract) asset = (Object)fromJson.Invoke(null, new object[] { text });
            else asset = Serializer.ReadAsset(type == typeof(Object) ? typeof(ScriptableObject) : type,
                (JsonObject)JsonNode.Parse(text, documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }));
            asset.name = Path.GetFileName(path);
            Loaded[path] = asset;
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        /// <summary>
        /// A path naming a single asset, not a folder, gives an empty array here, while Unity's
        /// LoadAll returns that asset.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return Array.Empty<T>();
            return Directory.GetFiles(dir).Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f))))
                .Where(a => a).ToArray();
        }
    }
}
