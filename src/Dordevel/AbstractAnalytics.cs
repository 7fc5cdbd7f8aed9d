/*
 * Defines the base every analytics backend derives from as a Unity component. Each backend
 * supplies an init step, a status query, session-start and user-property calls that take key/value
 * dictionaries, and SendEvent overloads for a bare name, a dictionary, or one to four string
 * parameters.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dordevel
{
    public abstract class AbstractAnalytics : MonoBehaviour
    {
        /// <summary>
        /// Anyone can read this flag, but only subclasses can change it.
        /// </summary>
        public bool isInited { get; protected set; }
        public AnalyticsNetwork type;

        public abstract void Init();
        public abstract void GetStatus();
        public abstract void SessionStart(Dictionary<string, object> dict);
        public abstract void SetUserProperties(Dictionary<string, object> dict);
        public abstract void SendEvent(string name);
        public abstract void SendEvent(string name, Dictionary<string, object> properties);
        public abstract void SendEvent(string name, string parameter1);
        public abstract void SendEvent(string name, string parameter1, string parameter2);
        public abstract void SendEvent(string name, string parameter1, string parameter2, string parameter3);
        public abstract void SendEvent(string name, string parameter1, string parameter2, string parameter3, string parameter4);
    }
}
