/*
 * Instance loads the asset from Resources on first access and caches it; when the asset is
 * missing, Instance is null and each later access tries the load again.
 */
using UnityEngine;

namespace IDCheckerInternalDordevel
{
    // The SDK token settings (JSON text), kept as the Resources asset "DordevelIDSettings".
    public class DordevelIDSettings : ScriptableObject
    {
        private const string SettingsAssetName = "DordevelIDSettings";

        [SerializeField]
        public string JsonString = "";

        private static DordevelIDSettings instance;
        public static DordevelIDSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Resources.Load<DordevelIDSettings>(SettingsAssetName);
                }

                return instance;
            }
        }

        /// <summary>
        /// Changes the in-memory text only; it writes nothing itself.
        /// </summary>
        public void SetJSON(string json)
        {
            JsonString = json;
        }
    }
}
