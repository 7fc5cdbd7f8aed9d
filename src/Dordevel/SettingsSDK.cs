using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

#if !UNITY_EDITOR && UNITY_ANDROID
using Dordevel.Util;
#endif

namespace Dordevel
{
    public class SettingsSDK
    {
        public static readonly string PATH_ID_SETTINGS_ASSET = "Dordevel/Ads/Resources/DordevelIDSettings";

        public enum Platforms
        {
            GooglePlayFree,
            GooglePlayPaid,
            Amazon,
            AppStore
        }

        public enum AdTypes
        {
            Interstitial,
            Rewarded,
            Banner,
        }

        public enum StoreTypes
        {
            None,
            GooglePlay,
            Amazon,
            SamsungStore,
            AppStore
        }

        public PreferencesPlatform PreferenceGpFree;

        public struct PreferencesPlatform
        {
            public AdNetwork[] interstitialNetworksQueue;
            public AdNetwork[] rewardedNetworksQueue;
            public AdNetwork[] bannerNetworksQueue;
            public AnalyticsNetwork[] analyticsNetworksQueue;
        }


        private static readonly Dictionary<StoreTypes, string> StoreInstallerBundles = new Dictionary<StoreTypes, string>
        {
            {StoreTypes.None, null},
            {StoreTypes.GooglePlay, "com.android.vending"},
            {StoreTypes.Amazon, "com.amazon.venezia"},
            {StoreTypes.SamsungStore, "com.sec.android.app.samsungapps"}
        };

        public static List<AdNetwork> AdsSdkKnownsBySdk = new List<AdNetwork>()
        {
            AdNetwork.Admob,
            AdNetwork.Mopub,
            AdNetwork.HyperMX,
            AdNetwork.DordevelAds,
        };

        public static bool isLegalVersion => !isCracked && isInstalledFromStore;

        // default preferences = use mopub 
        public static readonly Dictionary<AdTypes, List<AdNetwork>> PreferencesAdsSdks =
            new Dictionary<AdTypes, List<AdNetwork>>()
            {
                {
                    AdTypes.Interstitial, new List<AdNetwork>()
                    {
                        AdNetwork.Mopub,
                        AdNetwork.DordevelAds
                    }
                },
                {AdTypes.Rewarded, new List<AdNetwork>() {AdNetwork.Mopub}},
                {AdTypes.Banner, new List<AdNetwork>() {AdNetwork.Mopub}},

            };

        public static readonly Dictionary<string, List<AnalyticsNetwork>> PreferencesAnalyticsSdks =
            new Dictionary<string, List<AnalyticsNetwork>>()
            {
                {
                    "analytics", new List<AnalyticsNetwork>()
                    {
                        AnalyticsNetwork.Amplitude,
                        AnalyticsNetwork.Dordevel,
                    }
                },
            };

        private static List<AdNetwork> existsInterstitialNetworksQueue = new List<AdNetwork>();
        private static List<AdNetwork> existsRewardedNetworksQueue = new List<AdNetwork>();
        private static List<AdNetwork> existsBannerNetworksQueue = new List<AdNetwork>();


        private static List<AnalyticsNetwork> existsAnalyticsNetworksQueue = new List<AnalyticsNetwork>();

        public static List<AdNetwork> GetAdsNetworksQueue(AdTypes adType)
        {

            switch (adType)
            {
                case AdTypes.Interstitial:
                    Debug.Log("GetAdsNetworksQueue Interstitial: " + existsInterstitialNetworksQueue.Count);
                    return existsInterstitialNetworksQueue;
                case AdTypes.Rewarded:
                    Debug.Log("GetAdsNetworksQueue Rewarded: " + existsRewardedNetworksQueue.Count);
                    return existsRewardedNetworksQueue;
                case AdTypes.Banner:
                    return existsBannerNetworksQueue;
                default:
                    return null;
            }
        }

        public static void AddToAdsNetworkQueue(AdTypes adType, AdNetwork networkToAdd)
        {
            switch (adType)
            {
                case AdTypes.Interstitial:
                {
                    if (!existsInterstitialNetworksQueue.Contains(networkToAdd))
                    {
                        existsInterstitialNetworksQueue.Add(networkToAdd);
                    }

                    return;
                }
                case AdTypes.Rewarded:
                {
                    if (!existsRewardedNetworksQueue.Contains(networkToAdd))
                    {
                        existsRewardedNetworksQueue.Add(networkToAdd);
                    }

                    return;
                }
                case AdTypes.Banner:
                {
                    if (!existsBannerNetworksQueue.Contains(networkToAdd))
                    {
                        existsBannerNetworksQueue.Add(networkToAdd);
                    }

                    return;
                }
            }
        }

        public static void AddToAdsNetworkQueue(AdTypes adType, AdNetwork[] networksToAdd)
        {
            switch (adType)
            {
                case AdTypes.Interstitial:
                {
                    foreach (var networkToAdd in networksToAdd)
                    {
                        if (!existsInterstitialNetworksQueue.Contains(networkToAdd))
                        {
                            existsInterstitialNetworksQueue.Add(networkToAdd);
                        }
                    }

                    return;
                }
                case AdTypes.Rewarded:
                {
                    foreach (var networkToAdd in networksToAdd)
                    {
                        if (!existsRewardedNetworksQueue.Contains(networkToAdd))
                        {
                            existsRewardedNetworksQueue.Add(networkToAdd);
                        }
                    }

                    return;
                }
                case AdTypes.Banner:
                {
                    foreach (var networkToAdd in networksToAdd)
                    {
                        if (!existsBannerNetworksQueue.Contains(networkToAdd))
                        {
                            existsBannerNetworksQueue.Add(networkToAdd);
                        }
                    }

                    return;
                }
            }
        }

        public static List<AnalyticsNetwork> GetAnalyticsNetworksQueue()
        {
            return existsAnalyticsNetworksQueue;
        }

        public static void AddToAnalyticsNetworkQueue(AnalyticsNetwork network)
        {
            existsAnalyticsNetworksQueue.Add(network);
        }

        private static void RemoveFromAnalyticsNetworkQueue(AnalyticsNetwork network)
        {
            existsAnalyticsNetworksQueue.Remove(network);
        }

        public static string InstallerNameForStore(StoreTypes store)
        {
            string result = string.Empty;
            StoreInstallerBundles.TryGetValue(store, out result);
            return result;
        }

        public static bool isCracked = false;

        public static bool isInstalledFromStore = true;



        public static List<AnalyticsNetwork> GetAnalyticsToInitList()
        {
            List<AnalyticsNetwork> result;
            if (PreferencesAnalyticsSdks.TryGetValue("analytics", out result))
            {
                return result;
            }

            return null;
        }


        public static List<AdNetwork> GetInterstitialToInitList()
        {
            List<AdNetwork> result;
            if (PreferencesAdsSdks.TryGetValue(AdTypes.Interstitial, out result))
            {
                return result;
            }

            return null;
        }

        public static List<AdNetwork> GetRewardedToInitList()
        {
            List<AdNetwork> result;
            if (PreferencesAdsSdks.TryGetValue(AdTypes.Rewarded, out result))
            {
                return result;
            }

            return null;
        }

        public static List<AdNetwork> GetBannerToInitList()
        {
            List<AdNetwork> result;
            if (PreferencesAdsSdks.TryGetValue(AdTypes.Banner, out result))
            {
                return result;
            }

            return null;
        }
        
        public static string GetPolicyUrl()
        {
            var identifier = Application.identifier;
            identifier = identifier.ToLower();
            if (identifier.StartsWith("com.selrarel") ||
                identifier.StartsWith("com.dordevel"))
            {
                return "https://docs.example/document/policy-one/edit";
            }
        
            if (identifier.StartsWith("com.cytetix"))
            {
                return "https://docs.example/document/policy-two/edit";
            }
        
            if (identifier.StartsWith("com.welvenex"))
            {
                return "https://docs.example/document/policy-three/edit";
            }
        
            return "https://docs.example/document/policy-three/edit";
        }

    }
}
