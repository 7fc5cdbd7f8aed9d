/*
 * Routes analytics events to a DordevelAds component found in the scene. Names and string
 * parameters are passed straight through, while dictionary properties are flattened into one
 * string; user properties and session start are ignored.
 */
namespace Dordevel
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Dordevel.IDChecker;

    public class DordevelAnalytics : AbstractAnalytics
    {
        private DordevelAds _dordevelAdsObject;


        /// <summary>
        /// The scene search runs only until a component is found; after that the cached one is
        /// kept, and isInited reflects whether one exists.
        /// </summary>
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

        /// <summary>
        /// Every send uses the object cached by Init, so Init has to have found a DordevelAds
        /// before any event goes out.
        /// </summary>
        public override void SendEvent(string name)
        {
            _dordevelAdsObject.SendEvent(name);
        }

        public override void SendEvent(string name, Dictionary<string, object> properties)
        {
            // Each entry becomes "key: value; " in the dictionary's enumeration order, with null
            // values written as empty, e.g. level 3 and mode null give "level: 3; mode: ; ". An
            // empty dictionary sends an empty string as the single parameter.
            var parameters = string.Empty;
            if (properties.Count > 0)
            {
                foreach(var key in properties.Keys)
                {
                    object value = null;
                    properties.TryGetValue(key, out value);
                    parameters += key + ": " + (value == null ? "" : value.ToString());
                    parameters += "; ";
                }
            }
            SendEvent(name, parameters);
        }

        public override void SendEvent(string name, string parameter1)
        {
            _dordevelAdsObject.SendEvent(name, parameter1);
        }

        public override void SendEvent(string name, string parameter1, string parameter2)
        {
            _dordevelAdsObject.SendEvent(name, parameter1, parameter2);
        }

        public override void SendEvent(string name, string parameter1, string parameter2, string parameter3)
        {
            _dordevelAdsObject.SendEvent(name, parameter1, parameter2, parameter3);
        }

        public override void SendEvent(string name, string parameter1, string parameter2, string parameter3, string parameter4)
        {
            _dordevelAdsObject.SendEvent(name, parameter1, parameter2, parameter3, parameter4);
        }
    }
}
