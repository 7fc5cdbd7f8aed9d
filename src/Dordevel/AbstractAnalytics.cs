using System.Collections.Generic;
using UnityEngine;

namespace Dordevel
{
    public abstract class AbstractAnalytics : MonoBehaviour
    {
        public bool isInited { get; protected set; }
        public AnalyticsNetwork type;

        public abstract void Init();
        public abstract void GetStatus();
        public abstract void SessionStart(Dictionary<string, object> dict);
        public abstract void SetUserProperties(Dictionary<string, object> dict);
        public abstract void SendEvent(string p1);
        public abstract void SendEvent(string p1, Dictionary<string, object> properties);
        public abstract void SendEvent(string p1, string p2);
        public abstract void SendEvent(string p1, string p2, string p3);
        public abstract void SendEvent(string p1, string p2, string p3, string p4);
        public abstract void SendEvent(string p1, string p2, string p3, string p4, string p5);
    }
}
