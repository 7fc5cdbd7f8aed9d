namespace Dordevel
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Dordevel.IDChecker;

    public class DordevelAnalytics : AbstractAnalytics
    {
        private DordevelAds _dordevelAdsObject;


        public override void Init()
        {
            if (_dordevelAdsObject == null)
            {
                _dordevelAdsObject = UnityEngine.Object.FindObjectOfType<DordevelAds>();
            }
            isInited = _dordevelAdsObject != null;
        }

        public override void GetStatus() { }

        public override void SetUserProperties(Dictionary<string, object> dict) { }
        public override void SessionStart(Dictionary<string, object> dict) { }

        public override void SendEvent(string p1)
        {
            _dordevelAdsObject.SendEvent(p1);
        }

        public override void SendEvent(string p1, Dictionary<string, object> properties)
        {
            var parameters = string.Empty;
            if (properties.Count > 0)
            {
                foreach(var key in properties.Keys)
                {
                    object p = null;
                    properties.TryGetValue(key, out p);
                    parameters += key + ": " + (p == null ? "" : p.ToString());
                    parameters += "; ";
                }
            }
            SendEvent(p1, parameters);
        }

        public override void SendEvent(string p1, string p2)
        {
            _dordevelAdsObject.SendEvent(p1, p2);
        }

        public override void SendEvent(string p1, string p2, string p3)
        {
            _dordevelAdsObject.SendEvent(p1, p2, p3);
        }

        public override void SendEvent(string p1, string p2, string p3, string p4)
        {
            _dordevelAdsObject.SendEvent(p1, p2, p3, p4);
        }

        public override void SendEvent(string p1, string p2, string p3, string p4, string p5)
        {
            _dordevelAdsObject.SendEvent(p1, p2, p3, p4, p5);
        }
    }
}
