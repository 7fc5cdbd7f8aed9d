// Stand-in for Unity's Component, Behaviour, MonoBehaviour and ScriptableObject (UnityEngine) for running the game off-engine.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_go;

        public GameObject gameObject => m_go;
        public Transform transform => m_go.m_transform;

        /// <summary>
        /// With no owning object the name is kept on the component itself, whereas in Unity a
        /// component's name always reads and writes its GameObject's name.
        /// </summary>
        public override string name
        {
            get => m_go is null ? base.name : m_go.name;
            set
            {
                if (m_go is null)
                {
                    base.name = value;
                }
                else
                {
                    m_go.name = value;
                }
            }
        }

        public bool CompareTag(string tag) => m_go.CompareTag(tag);
        public T GetComponent<T>() => m_go.GetComponent<T>();
        public T[] GetComponents<T>() => m_go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => m_go.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        internal bool awoken;
        internal bool enabledCalled;
        internal bool started;
        internal Engine.Msgs msgs;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled != value)
                {
                    m_enabled = value;
                    if (m_go is not null)
                    {
                        Engine.UpdateBehaviour(this);
                    }
                }
            }
        }

        public bool isActiveAndEnabled => enabledCalled;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.owner, this))
            {
                Engine.Finish(routine);
            }
        }

        public void StopAllCoroutines() => Engine.StopCoroutines(this);
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, 0f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine.CancelInvoke(this);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = Make(type);
            Wake(so);
            return so;
        }

        internal static ScriptableObject Make(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.ApplyDefaults(so);
            return so;
        }

        internal static void Wake(ScriptableObject so)
        {
            Engine.Call(so, Engine.Method(so.GetType(), "Awake", false), null);
            Engine.Call(so, Engine.Method(so.GetType(), "OnEnable", false), null);
        }
    }
}
