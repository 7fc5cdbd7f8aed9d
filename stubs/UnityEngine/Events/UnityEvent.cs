// Stand-in for Unity's UnityEvent family and UnityAction delegates (UnityEngine.Events): plain runtime listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        private List<Delegate> listeners = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            listeners.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            listeners.RemoveAll(d => d.Equals(call));
        }

        // A copy, so a listener may add or remove listeners while the event runs.
        protected Delegate[] Calls()
        {
            return listeners.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Unlike Unity's UnityEvent, this class and UnityEvent&lt;T0, T1, T2&gt; have no
        /// RemoveListener, and none of these events has RemoveAllListeners, so their listeners stay
        /// once added.
        /// </summary>
        public void AddListener(UnityAction call) => AddCall(call);

        public void Invoke()
        {
            foreach (var d in Calls())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);

        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);

        public void Invoke(T0 arg0)
        {
            foreach (var d in Calls())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);

        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var d in Calls())
            {
                ((UnityAction<T0, T1>)d)(arg0, arg1);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => AddCall(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (var d in Calls())
            {
                ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
            }
        }
    }
}
