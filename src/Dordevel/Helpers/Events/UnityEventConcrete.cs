/*
 * Serializable subclasses of UnityEvent with one, two or three arguments; they add nothing beyond
 * the Serializable mark.
 */
using System;
using UnityEngine.Events;

namespace Dordevel.Helpers.Events
{
    [Serializable]
    public class UnityEventConcrete<T0> : UnityEvent<T0>
    {
    }

    [Serializable]
    public class UnityEventConcrete<T0, T1> : UnityEvent<T0, T1>
    {
    }

    [Serializable]
    public class UnityEventConcrete<T0, T1, T2> : UnityEvent<T0, T1, T2>
    {
    }
}
