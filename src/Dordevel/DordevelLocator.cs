/*
 * Finds or creates the scene's DordevelPlugin and caches it statically for getPlugin callers.
 */
using UnityEngine;

namespace Dordevel
{
    public class DordevelLocator
    {
        private static DordevelPlugin _instance;

        /// <summary>
        /// The cache is searched again whenever Unity reports the reference as null, for example
        /// after its object is destroyed.
        /// </summary>
        public static IDordevel getPlugin()
        {
            if (_instance == null)
            {
                _instance = Object.FindObjectOfType<DordevelPlugin>();
            }
            
            if (_instance == null)
            {
                var gameObject = new GameObject("DordevelPlugin");
                gameObject.AddComponent<AnalyticsManager>(); // before DordevelPlugin's Awake, which takes it
                gameObject.AddComponent<DordevelAds>();
                _instance = gameObject.GetComponent<DordevelPlugin>(); // added with DordevelAds, which requires it
            }

            return _instance;
        }
    }
}
