// Stand-in for Unity's GameObject (UnityEngine): components, activation, tags, Find and SendMessage for running the game off-engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_transform;
        internal bool m_active = true;
        internal bool asset;
        internal bool dontDestroy;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(new Transform(), name)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(Transform t, string name)
        {
            this.name = name;
            m_transform = t;
            Engine.gameObjects.Add(this);
            Engine.Attach(this, t);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored as the layer here, while Unity only accepts layers 0 to 31 and reports
        /// an error otherwise.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, and CompareTag is plain string equality; Unity
        /// throws when a tag that is not defined in the project is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => m_active;

        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_transform; t is not null; t = t.m_parent)
                {
                    if (!t.m_go.m_active)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        // Active in hierarchy, not destroyed and not part of an asset (prefab): such objects get engine messages.
        internal bool IsLive
        {
            get
            {
                if (destroyed)
                {
                    return false;
                }
                for (var t = m_transform; ; t = t.m_parent)
                {
                    if (!t.m_go.m_active)
                    {
                        return false;
                    }
                    if (t.m_parent is null)
                    {
                        return !t.m_go.asset;
                    }
                }
            }
        }

        internal GameObject Root
        {
            get
            {
                var t = m_transform;
                while (t.m_parent is not null)
                {
                    t = t.m_parent;
                }
                return t.m_go;
            }
        }

        public void SetActive(bool value)
        {
            if (m_active != value)
            {
                m_active = value;
                Engine.Refresh(this);
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(m_transform is RectTransform))
                {
                    var rt = new RectTransform();
                    m_transform.ReplaceBy(rt);
                    m_transform = rt;
                }
                return type.IsInstanceOfType(m_transform) ? m_transform : null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var req = rc.m_Type0;
                if (req != null && !req.IsAbstract && !req.IsInterface && GetComponent(req) is null)
                {
                    AddComponent(req);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Serializer.ApplyDefaults(c);
            Engine.Attach(this, c);
            if (c is Behaviour b)
            {
                Engine.UpdateBehaviour(b);
            }
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T[] GetComponents<T>()
        {
            var r = new List<T>();
            Collect(r, false, true);
            return r.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            Collect(r, true, includeInactive);
            return r.Count > 0 ? r[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            Collect(r, true, includeInactive);
            return r.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            for (var t = m_transform; t is not null && r.Count == 0; t = t.m_parent)
            {
                t.m_go.Collect(r, false, includeInactive);
            }
            return r.Count > 0 ? r[0] : default(T);
        }

        void Collect<T>(List<T> into, bool deep, bool includeInactive)
        {
            if (includeInactive || activeInHierarchy)
            {
                foreach (var c in components)
                {
                    if (!c.destroyed && c is T t)
                    {
                        into.Add(t);
                    }
                }
            }
            if (deep)
            {
                foreach (var child in m_transform.children)
                {
                    child.m_go.Collect(into, true, includeInactive);
                }
            }
        }

        public void SendMessage(string methodName, object value = null)
        {
            // When no component has the method, nothing happens here; Unity's default SendMessage
            // options require a receiver and log an error in that case.
            foreach (var c in components.ToArray())
            {
                if (c.destroyed || c is Behaviour b && !b.m_enabled)
                {
                    continue;
                }
                var m = Engine.Method(c.GetType(), methodName, true);
                if (m != null)
                {
                    Engine.Call(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
                }
            }
        }

        public static GameObject Find(string name)
        {
            var parts = name.Trim('/').Split('/');
            string rest = parts.Length > 1 ? string.Join("/", parts, 1, parts.Length - 1) : null;
            foreach (var go in Engine.gameObjects)
            {
                if (go.name != parts[0] || go.destroyed || !go.activeInHierarchy || go.Root.asset || rest != null && go.m_transform.m_parent is not null)
                {
                    continue;
                }
                var t = rest == null ? go.m_transform : go.m_transform.Find(rest);
                if (t is not null && t.m_go.activeInHierarchy)
                {
                    return t.m_go;
                }
            }
            return null;
        }
    }
}
