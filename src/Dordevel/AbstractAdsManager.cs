using System;

namespace Dordevel
{
    public abstract class AbstractAdsManager
    {
        public abstract bool IsInterstitialLoadedMethod();
        public abstract bool IsRewardedVideoLoadedMethod();
        public abstract bool IsRewardedVideoShowingMethod();
        public abstract void DisableInterstitialAds();
        public abstract void SetValues(float InterstitialMinimalDelay, int NativeMinimalShowRate);
        public abstract void ShowInterstitial();
        public abstract void ShowRewarded(Action onComplete, Action onClose);
        public abstract void OnUpdate();
    }
}
