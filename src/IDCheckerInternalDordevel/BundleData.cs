/*
 * Holds one platform entry of the token data: a bundle string, a platform name mapped to the
 * Platform enum, and a dictionary of tokens. The dictionary constructor fills the fields and then
 * calls DeterminePlatform, and IsCurrentPlatform lets lookups pick the Google Play entry.
 */
using System;
using System.Collections.Generic;

namespace IDCheckerInternalDordevel
{
    public class BundleData
    {
        public string Bundle;
        public Platform PlatformType { get; private set; }
        public string PlatformName;
        public Dictionary<string, object> Tokens;

        public enum Platform
        {
            Unknown = 0,
            GooglePlay = 1,
            AppStore = 2,
            Amazon = 3
        }

        public BundleData()
        {
        }

        /// <summary>
        /// The keys "platform" and "params" are indexed directly, so a missing key throws
        /// KeyNotFoundException. A missing or null "bundle" gives "". A "params" value that is not
        /// a dictionary leaves Tokens null.
        /// </summary>
        public BundleData(object data)
        {
            var Data = data as Dictionary<string, object>;

            if (Data.ContainsKey("bundle") && Data["bundle"] != null)
            {
                Bundle = Data["bundle"].ToString().Trim(' ');
            }
            else
            {
                Bundle = "";
            }

            PlatformName = Data["platform"].ToString().Trim(' ');
            Tokens = Data["params"] as Dictionary<string, object>;

            DeterminePlatform();
        }

        public void DeterminePlatform()
        {
            // Matching is exact and case-sensitive after spaces are trimmed, so "Amazon" maps to
            // Unknown.
            switch (PlatformName)
            {
                case "google_play":
                    PlatformType = Platform.GooglePlay;
                    break;
                case "appstore":
                    PlatformType = Platform.AppStore;
                    break;
                case "amazon":
                    PlatformType = Platform.Amazon;
                    break;
                default:
                    PlatformType = Platform.Unknown;
                    break;
            }
        }

        public bool IsCurrentPlatform
        {
            get
            {
                var result = false;
                if(PlatformType == BundleData.Platform.GooglePlay)
                {
                    result = true;
                }
                return result;
           }
        }

        public static string CurrentPlatform()
        {
            return "google_play";
        }

        public string PlatformNameFull
        {
            get
            {
                // The enum name, e.g. "AppStore" or "Unknown".
                return PlatformType.ToString();
            }

        }
    }
}
