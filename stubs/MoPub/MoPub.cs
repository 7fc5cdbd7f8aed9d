// Stand-in for the MoPub Unity SDK (MoPubBase, MoPubAndroid, MoPubManager): plain ad state, events on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoPubBase
{
    public class SdkConfiguration
    {
        public string AdUnitId;
        public MediatedNetwork[] MediatedNetworks;
    }

    public class MediatedNetwork
    {
    }

    public static class SupportedNetwork
    {
        public class AdMob : MediatedNetwork
        {
        }

        public class Unity : MediatedNetwork
        {
        }

        public class AppLovin : MediatedNetwork
        {
        }

        public class Facebook : MediatedNetwork
        {
        }

        public class IronSource : MediatedNetwork
        {
        }
    }
}

public class MoPubAndroid : MoPubBase
{
    // What the game asked of the SDK, for hosts and tests to read.
    public static bool? ConsentGranted;
    public static readonly List<string> Shown = new List<string>();
    static readonly HashSet<string> plugins = new HashSet<string>();
    static readonly HashSet<string> loaded = new HashSet<string>();

    static MoPubAndroid()
    {
        Engine.Resetting += () =>
        {
            ConsentGranted = null;
            Shown.Clear();
            plugins.Clear();
            loaded.Clear();
        };
    }

    public static class PartnerApi
    {
        public static void GrantConsent()
        {
            ConsentGranted = true;
        }

        public static void RevokeConsent()
        {
            ConsentGranted = false;
        }
    }

    /// <summary>
    /// Ignores the networks and reports success a frame later with no server contact, unlike the
    /// MoPub SDK.
    /// </summary>
    public static void InitializeSdk(SdkConfiguration sdkConfiguration)
    {
        Engine.Post(() => MoPubManager.SdkInitialized(sdkConfiguration.AdUnitId));
    }

    public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds)
    {
        plugins.UnionWith(adUnitIds);
    }

    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds)
    {
        plugins.UnionWith(adUnitIds);
    }

    /// <summary>
    /// Keywords are ignored. The load succeeds a frame later only for ad units given plugins, and
    /// otherwise fails with "no plugin", whereas the MoPub SDK fetches a real ad.
    /// </summary>
    public static void RequestInterstitialAd(string adUnitId, string keywords = "", string userDataKeywords = "")
    {
        Request(adUnitId, MoPubManager.InterstitialLoaded, MoPubManager.InterstitialFailed);
    }

    public static void RequestRewardedVideo(string adUnitId, string keywords = null, string userDataKeywords = null)
    {
        Request(adUnitId, MoPubManager.RewardedVideoLoaded, MoPubManager.RewardedVideoFailed);
    }

    /// <summary>
    /// Dismissal follows on the next posted frame with no user action, unlike the MoPub SDK, where
    /// it waits for the user to close the ad.
    /// </summary>
    public static void ShowInterstitialAd(string adUnitId)
    {
        if (Show(adUnitId, MoPubManager.InterstitialFailed))
            Engine.Post(() => MoPubManager.InterstitialDismissed(adUnitId));
    }

    /// <summary>
    /// Custom data is ignored and the reward is always "reward" with amount 1, whereas the MoPub
    /// SDK takes them from the ad unit's setup.
    /// </summary>
    public static void ShowRewardedVideo(string adUnitId, string customData = null)
    {
        if (Show(adUnitId, MoPubManager.RewardedVideoFailed))
        {
            Engine.Post(() =>
            {
                MoPubManager.RewardedVideoReceivedReward(adUnitId, "reward", 1f);
                Engine.Post(() => MoPubManager.RewardedVideoClosed(adUnitId));
            });
        }
    }

    static void Request(string adUnitId, Action<string> loadedEvent, Action<string, string> failedEvent)
    {
        Engine.Post(() =>
        {
            if (plugins.Contains(adUnitId))
            {
                loaded.Add(adUnitId);
                loadedEvent(adUnitId);
            }
            else
            {
                failedEvent(adUnitId, "no plugin");
            }
        });
    }

    static bool Show(string adUnitId, Action<string, string> failedEvent)
    {
        if (!loaded.Remove(adUnitId))
        {
            Engine.Post(() => failedEvent(adUnitId, "not loaded"));
            return false;
        }
        Shown.Add(adUnitId);
        return true;
    }
}

public class MoPubManager
{
    public static event Action<string> OnSdkInitializedEvent;
    public static event Action<string> OnInterstitialLoadedEvent;
    public static event Action<string, string> OnInterstitialFailedEvent;
    public static event Action<string> OnInterstitialExpiredEvent;
    public static event Action<string> OnInterstitialDismissedEvent;
    public static event Action<string> OnRewardedVideoLoadedEvent;
    public static event Action<string, string> OnRewardedVideoFailedEvent;
    public static event Action<string> OnRewardedVideoExpiredEvent;
    public static event Action<string> OnRewardedVideoClosedEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;

    static MoPubManager()
    {
        // A reset is a fresh start: nothing is subscribed any more.
        Engine.Resetting += () =>
        {
            OnSdkInitializedEvent = null;
            OnInterstitialLoadedEvent = null;
            OnInterstitialFailedEvent = null;
            OnInterstitialExpiredEvent = null;
            OnInterstitialDismissedEvent = null;
            OnRewardedVideoLoadedEvent = null;
            OnRewardedVideoFailedEvent = null;
            OnRewardedVideoExpiredEvent = null;
            OnRewardedVideoClosedEvent = null;
            OnRewardedVideoReceivedRewardEvent = null;
        };
    }

    internal static void SdkInitialized(string adUnitId) => OnSdkInitializedEvent?.Invoke(adUnitId);
    internal static void InterstitialLoaded(string adUnitId) => OnInterstitialLoadedEvent?.Invoke(adUnitId);
    internal static void InterstitialFailed(string adUnitId, string error) => OnInterstitialFailedEvent?.Invoke(adUnitId, error);
    internal static void InterstitialDismissed(string adUnitId) => OnInterstitialDismissedEvent?.Invoke(adUnitId);
    internal static void RewardedVideoLoaded(string adUnitId) => OnRewardedVideoLoadedEvent?.Invoke(adUnitId);
    internal static void RewardedVideoFailed(string adUnitId, string error) => OnRewardedVideoFailedEvent?.Invoke(adUnitId, error);
    internal static void RewardedVideoClosed(string adUnitId) => OnRewardedVideoClosedEvent?.Invoke(adUnitId);
    internal static void RewardedVideoReceivedReward(string adUnitId, string label, float amount) =>
        OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, label, amount);
}
