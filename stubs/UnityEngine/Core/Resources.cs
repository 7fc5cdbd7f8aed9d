// Stand-in for Unity's Resources, TextAsset and serializer rules (UnityEngine): registered prefabs and the shipped data files (ScriptableObjects from JSON).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly Dictionary<string, List<Object>> cache = new Dictionary<string, List<Object>>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (Engine.prefabs.TryGetValue(path, out var go) && go)
            {
                return systemTypeInstance.IsInstanceOfType(go) ? go : go.GetComponent(systemTypeInstance);
            }
            if (!cache.TryGetValue(path, out var loaded))
            {
                cache[path] = loaded = new List<Object>();
            }
            foreach (var o in loaded)
            {
                if (o && systemTypeInstance.IsInstanceOfType(o))
                {
                    return o;
                }
            }
            var r = FromFile(path, systemTypeInstance);
            if (r is not null)
            {
                loaded.Add(r);
            }
            return r;
        }

        internal static void Clear() => cache.Clear();

        static Object FromFile(string path, Type type)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string json = null, any = null;
            foreach (var f in Directory.GetFiles(dir, name + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(f) != name || f.EndsWith(".meta"))
                {
                    continue;
                }
                if (f.EndsWith(".json"))
                {
                    json = f;
                }
                any = any ?? f;
            }
            bool wantAsset = typeof(ScriptableObject).IsAssignableFrom(type);
            // Unity imports every .json file under Resources as a TextAsset. Here such a file
            // becomes a ScriptableObject when a ScriptableObject type is requested, or when plain
            // Object is requested and m_Script names a concrete ScriptableObject class. Only
            // otherwise does it fall through to a TextAsset.
            if (json != null && (wantAsset || type == typeof(Object)))
            {
                var jo = JObject.Parse(File.ReadAllText(json));
                var t = wantAsset ? type : null;
                var script = (string)jo["m_Script"];
                var named = script == null ? null : FindType(script);
                if (named != null && (t == null || t.IsAssignableFrom(named)))
                {
                    t = named;
                }
                if (t != null && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract)
                {
                    var so = ScriptableObject.Make(t);
                    so.name = name;
                    Serializer.Populate(so, jo);
                    Serializer.ApplyDefaults(so);
                    ScriptableObject.Wake(so);
                    return so;
                }
            }
            // A file with a matching name loads as a TextAsset here whatever its extension. Unity
            // imports only text-like files, such as .txt, .json, .xml or .bytes, as TextAssets,
            // and imports an image, for example, as a texture.
            if (any != null && !wantAsset && type.IsAssignableFrom(typeof(TextAsset)))
            {
                return new TextAsset(File.ReadAllText(any)) { name = name };
            }
            return null;
        }

        static Type FindType(string fullName)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = a.GetType(fullName);
                if (t != null)
                {
                    return t;
                }
            }
            return null;
        }
    }

    // Unity's serializer rules: which fields are serialized, their defaults, and JSON population of those fields.
    internal static class Serializer
    {
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

        static readonly JsonSerializer json = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            Converters = { new ObjectReference() }
        });

        static bool IsSerialized(FieldInfo f) => !f.IsStatic && !f.IsInitOnly && !f.IsLiteral
            && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        internal static FieldInfo[] Fields(Type type)
        {
            if (!fields.TryGetValue(type, out var r))
            {
                var list = new List<FieldInfo>();
                var names = new HashSet<string>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (IsSerialized(f) && names.Add(f.Name))
                        {
                            list.Add(f);
                        }
                    }
                }
                fields[type] = r = list.ToArray();
            }
            return r;
        }

        internal static bool IsUnityEvent(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                if (t.Namespace == "UnityEngine.Events" && t.Name.StartsWith("UnityEvent"))
                {
                    return true;
                }
            }
            return false;
        }

        internal static bool IsSerializableClass(Type t) => t.IsClass && !t.IsAbstract && !t.IsArray
            && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
            && (IsUnityEvent(t) || t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"))
            && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        // Unity's defaults: null strings, arrays, lists and serializable classes in serialized fields become empty ones.
        internal static void ApplyDefaults(object o, int depth = 0)
        {
            foreach (var f in Fields(o.GetType()))
            {
                var v = f.GetValue(o);
                var ft = f.FieldType;
                if (v != null)
                {
                    if (depth >= 7 || ft.IsValueType || v is string)
                    {
                        continue;
                    }
                    foreach (var e in v is IList list ? list : new[] { v })
                    {
                        if (e != null && IsSerializableClass(e.GetType()))
                        {
                            ApplyDefaults(e, depth + 1);
                        }
                    }
                    continue;
                }
                if (ft == typeof(string))
                {
                    v = "";
                }
                else if (ft.IsArray && ft.GetArrayRank() == 1)
                {
                    v = Array.CreateInstance(ft.GetElementType(), 0);
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                {
                    v = Activator.CreateInstance(ft);
                }
                else if (depth < 7 && IsSerializableClass(ft))
                {
                    v = Activator.CreateInstance(ft, true);
                    ApplyDefaults(v, depth + 1);
                }
                else
                {
                    continue;
                }
                f.SetValue(o, v);
            }
        }

        internal static void Populate(object target, JObject data)
        {
            using (var reader = data.CreateReader())
            {
                json.Populate(reader, target);
            }
        }

        // Fields as Unity serializes them (public or [SerializeField], inherited too); engine value types also by their settable properties.
        sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var list = new List<MemberInfo>(Fields(type));
                if (type.Namespace == "UnityEngine" && !typeof(Object).IsAssignableFrom(type))
                {
                    foreach (var p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                    {
                        if (p.SetMethod != null && p.SetMethod.IsPublic && p.GetIndexParameters().Length == 0 && !list.Exists(m => m.Name == p.Name))
                        {
                            list.Add(p);
                        }
                    }
                }
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                if (member is FieldInfo)
                {
                    p.Readable = true;
                    p.Writable = true;
                }
                return p;
            }
        }

        // An Object field in JSON names what Resources.Load finds at that path.
        sealed class ObjectReference : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);
            public override bool CanWrite => false;

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.String)
                {
                    return Resources.Load((string)reader.Value, objectType);
                }
                reader.Skip();
                return null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
        }
    }
}
