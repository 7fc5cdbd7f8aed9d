// Stand-in for Unity's Object (UnityEngine): identity, the Unity null rule, Destroy, Instantiate and Find for running the game off-engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        int id;
        string m_name;
        internal bool destroyed;
        internal bool destroyQueued;

        public Object()
        {
            Register();
        }

        internal void Register()
        {
            id = ++lastId;
            destroyed = false;
            destroyQueued = false;
            Engine.objects.Add(this);
        }

        /// <summary>
        /// The stored name is still returned after the object is destroyed; Unity throws a
        /// MissingReferenceException when the name of a destroyed object is read.
        /// </summary>
        public virtual string name { get => m_name ?? ""; set => m_name = value; }

        public override int GetHashCode() => id;
        public override bool Equals(object other) => (other == null || other is Object) && this == other as Object;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj) || obj.destroyQueued)
            {
                return;
            }
            if (t > 0f)
            {
                Engine.DestroyLater(obj, t);
                return;
            }
            obj.destroyQueued = true;
            Engine.toDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            // Assets are destroyed here like any other object, whereas Unity's DestroyImmediate
            // refuses to destroy assets unless allowDestroyingAssets is passed.
            if (!IsNull(obj))
            {
                Engine.DestroyNow(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (!IsNull(go))
            {
                // For a child object its root is marked, so the whole hierarchy survives; Unity
                // only honors DontDestroyOnLoad for root objects and warns when given a child.
                go.transform.root.gameObject.dontDestroy = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
            => (T)Cloner.Clone(original, parent, instantiateInWorldSpace, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Cloner.Clone(original, null, false, true, position, rotation);

        public static T FindObjectOfType<T>()
        {
            var all = Engine.FindAll(typeof(T));
            return all.Count > 0 ? (T)(object)all[0] : default(T);
        }

        public static T[] FindObjectsOfType<T>()
        {
            var all = Engine.FindAll(typeof(T));
            var r = new T[all.Count];
            for (int i = 0; i < r.Length; i++)
            {
                r[i] = (T)(object)all[i];
            }
            return r;
        }
    }

    // Instantiate: clones a hierarchy and re-points references inside it at the clones.
    internal static class Cloner
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly Dictionary<Type, FieldInfo[]> ownFields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> allFields = new Dictionary<Type, FieldInfo[]>();

        static bool IsBase(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform);

        internal static Object Clone(Object original, Transform parent, bool worldStays, bool placed, Vector3 pos, Quaternion rot)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null)
            {
                var type = original.GetType();
                Object copy;
                if (type.GetConstructor(All & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null)
                {
                    copy = (Object)Activator.CreateInstance(type, true);
                }
                else
                {
                    copy = (Object)memberwise.Invoke(original, null);
                    copy.Register();
                }
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so)
                {
                    ScriptableObject.Wake(so);
                }
                return copy;
            }
            var root = CloneTree(src, map);
            root.name = src.name + "(Clone)";
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            Transform t = root.transform, st = src.transform;
            if (parent is not null)
            {
                t.Link(parent);
                if (worldStays)
                {
                    t.position = st.position;
                    t.rotation = st.rotation;
                }
            }
            else if (!placed)
            {
                t.m_pos = st.position;
                t.m_rot = st.rotation;
            }
            if (placed)
            {
                t.position = pos;
                t.rotation = rot;
            }
            Engine.Refresh(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject((Transform)Activator.CreateInstance(src.transform.GetType(), true), src.name);
            go.m_active = src.m_active;
            go.layer = src.layer;
            go.tag = src.tag;
            go.transform.CopyFrom(src.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b)
                {
                    ((Behaviour)nc).m_enabled = b.m_enabled;
                }
                Engine.Attach(go, nc);
                map[c] = nc;
            }
            foreach (var child in src.transform.children)
            {
                if (!child.destroyed)
                {
                    CloneTree(child.gameObject, map).transform.Link(go.transform);
                }
            }
            return go;
        }

        // Fields of the component's own classes: readonly fields and events keep the fresh values of the new instance.
        static FieldInfo[] OwnFields(Type type)
        {
            if (!ownFields.TryGetValue(type, out var r))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != null && !IsBase(t); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(All))
                    {
                        // Private fields are copied whether or not they are serialized, while
                        // Unity's Instantiate only carries serialized fields over, so there a
                        // private field without SerializeField keeps the value the new instance
                        // was constructed with.
                        if (!f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        {
                            list.Add(f);
                        }
                    }
                }
                ownFields[type] = r = list.ToArray();
            }
            return r;
        }

        static FieldInfo[] AllFields(Type type)
        {
            if (!allFields.TryGetValue(type, out var r))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    list.AddRange(t.GetFields(All));
                }
                allFields[type] = r = list.ToArray();
            }
            return r;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in OwnFields(src.GetType()))
            {
                f.SetValue(dst, Value(f.GetValue(src), map, 0));
            }
        }

        static object Value(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string)
            {
                return v;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out var m) ? m : o;
            }
            if (v is Delegate d)
            {
                return Remap(d, map);
            }
            var type = v.GetType();
            if (type.IsValueType)
            {
                return v;
            }
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                if (a.Rank == 1 && !type.GetElementType().IsValueType)
                {
                    for (int i = 0; i < copy.Length; i++)
                    {
                        copy.SetValue(Value(copy.GetValue(i), map, depth), i);
                    }
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v)
                {
                    list.Add(Value(e, map, depth));
                }
                return list;
            }
            if (Serializer.IsUnityEvent(type) || depth < 1 && Serializer.IsSerializableClass(type))
            {
                if (map.TryGetValue(v, out var done))
                {
                    return done;
                }
                var c = memberwise.Invoke(v, null);
                map[v] = c;
                foreach (var f in AllFields(type))
                {
                    f.SetValue(c, Value(f.GetValue(v), map, depth + 1));
                }
                return c;
            }
            // Other reference values, such as dictionaries, end up shared between the original and
            // the clone; Unity does not serialize those types, so its clones do not share them.
            return v;
        }

        static Delegate Remap(Delegate d, Dictionary<object, object> map)
        {
            var list = d.GetInvocationList();
            if (list.Length > 1)
            {
                Delegate r = null;
                foreach (var x in list)
                {
                    r = Delegate.Combine(r, Remap(x, map));
                }
                return r;
            }
            return d.Target is Object t && map.TryGetValue(t, out var n) ? Delegate.CreateDelegate(d.GetType(), n, d.Method) : d;
        }
    }
}
