/*
 * Stands in for an ad network that offers nothing: every init, load and show member does nothing,
 * every readiness, enabled or support check returns false, and ShowNative returns null.
 */
namespace Dordevel
{
    using System;
    using UnityEngine.UI;
    public class DummyNetwork : NetworkSingleton, INetworkInterstitial,  INetworkRewarded, INetworkNative
    {
        /// <summary>
        /// Interstitial and rewarded members are implemented explicitly, so they are reachable only
        /// through the interface, which is how NetworkSingleton's getters hand them out.
        /// </summary>
        void INetworkInterstitial.OnInitInterstitial() {}
        void INetworkInterstitial.OnBeginLoadInterstitial() {}
        bool INetworkInterstitial.IsInterstitialReady() => false;
        void INetworkInterstitial.ShowInterstitial() {}
        bool INetworkInterstitial.IsInterstitialEnabled() => false;

        void INetworkRewarded.OnInitRewarded(Action onComplete, Action onClose) {}
        void INetworkRewarded.OnBeginLoadRewarded() {}
        bool INetworkRewarded.IsRewardedReady() => false;
        void INetworkRewarded.ShowRewarded() {}
        bool INetworkRewarded.IsRewardedEnabled() => false;
        
        public void OnInitNative() { }
        
        public void LoadNative() { }
        
        public bool IsSupported() => false;

        public void OnUpdateNative() { }

        public bool IsNativeLoaded() => false;

        public Action ShowNative(Image icon, Text label) => null;
    }
}
