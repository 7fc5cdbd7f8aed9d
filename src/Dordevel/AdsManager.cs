/*
 * Shows interstitial and rewarded ads through wrapper objects, each built from an ordered list of
 * ad networks and told to start loading as soon as it is created. The three constructors differ
 * only in where the delay, the rate and the network lists come from. SetValues later replaces both
 * wrappers the same way. An interstitial is shown only if it is loaded and the minimum delay since
 * the previous one has passed. Rewarded ads have no delay check. The owner must call OnUpdate
 * regularly, because that is the only place the rewarded wrapper gets its ticks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SoltaVel;

namespace Dordevel
{
   public class AdsManager : AbstractAdsManager
   {
      /// <summary>
      /// Holds the Time.time of the last interstitial shown. It starts at 0, which
      /// CheckInterstitialDelay treats as "none shown yet".
      /// </summary>
      float _lastTimeInterstitialShown = 0f;
      /// <summary>
      /// Minimum number of seconds between two interstitials, compared against Time.time.
      /// </summary>
      float InterstitialMinimalDelay;
      int NativeMinimalShowRate;

      DordevelInterstitialWrapper _interstitial = null;
      DordevelRewardedWrapper _rewarded = null;
      DordevelBannerWrapper _banner = null;
      DordevelNativeWrapper _native = null;
      DordevelAds _dordevelAds = null;

      public bool IsInterstitialLoaded
      {
         get
         {
            return _interstitial != null && _interstitial.IsLoaded;
         }
      }
      public override bool IsInterstitialLoadedMethod()
      {
         return _interstitial != null && _interstitial.IsLoaded;
      }

      public bool IsRewardedVideoLoaded
      {
         get
         {
            return _rewarded != null && _rewarded.IsLoaded;
         }
      }

      public override bool IsRewardedVideoLoadedMethod()
      {
         return _rewarded != null && _rewarded.IsLoaded;
      }

      public bool IsRewardedVideoShowing
      {
         get
         {
            return _rewarded != null && _rewarded.IsShowing;
         }
      }

      public override bool IsRewardedVideoShowingMethod()
      {
         return _rewarded != null && _rewarded.IsShowing;
      }

      /// <summary>
      /// With the wrapper null, every interstitial check returns false and ShowInterstitial does
      /// nothing. Only SetValues creates a new wrapper afterwards.
      /// </summary>
      public override void DisableInterstitialAds()
      {
         _interstitial = null;
      }

      /// <summary>
      /// Uses a 5-second interstitial delay and a rate of 20, and takes both network lists from
      /// SettingsSDK.
      /// </summary>
      public AdsManager()
      {
         InterstitialMinimalDelay = 5f;
         NativeMinimalShowRate = 20;
         initDordevelAds();

         _interstitial = new DordevelInterstitialWrapper(SettingsSDK.GetAdsNetworksQueue(SettingsSDK.AdTypes.Interstitial));
         _interstitial.Load();

         _rewarded = new DordevelRewardedWrapper(SettingsSDK.GetAdsNetworksQueue(SettingsSDK.AdTypes.Rewarded));
         _rewarded.Load();
      }

      public AdsManager(float InterstitialMinimalDelay, int NativeMinimalShowRate)
      {
         this.InterstitialMinimalDelay = InterstitialMinimalDelay;
         this.NativeMinimalShowRate = NativeMinimalShowRate;
         initDordevelAds();

         _interstitial = new DordevelInterstitialWrapper(SettingsSDK.GetAdsNetworksQueue(SettingsSDK.AdTypes.Interstitial));
         _interstitial.Load();

         _rewarded = new DordevelRewardedWrapper(SettingsSDK.GetAdsNetworksQueue(SettingsSDK.AdTypes.Rewarded));
         _rewarded.Load();
      }

      /// <summary>
      /// Lets the caller pass the network lists directly instead of reading them from SettingsSDK.
      /// </summary>
      public AdsManager(float InterstitialMinimalDelay, int NativeMinimalShowRate, List<AdNetwork> interstitialQueue, List<AdNetwork> rewardedQueue)
      {
         this.InterstitialMinimalDelay = InterstitialMinimalDelay;
         this.NativeMinimalShowRate = NativeMinimalShowRate;
         initDordevelAds();

         _interstitial = new DordevelInterstitialWrapper(interstitialQueue);
         _interstitial.Load();

         _rewarded = new DordevelRewardedWrapper(rewardedQueue);
         _rewarded.Load();
      }

      /// <summary>
      /// Finds a DordevelPlugin in the scene and makes sure its GameObject has a DordevelAds
      /// component, adding one if it is missing. If no plugin exists, _dordevelAds stays null.
      /// </summary>
      void initDordevelAds()
      {
         var plugin = UnityEngine.Object.FindObjectOfType<DordevelPlugin>();
         var pluginObject = plugin != null ? plugin.gameObject : null;
         if (pluginObject != null)
         {
            _dordevelAds = pluginObject.GetComponent<DordevelAds>();
            if (_dordevelAds == null)
               _dordevelAds = pluginObject.AddComponent<DordevelAds>();
         }
      }

      /// <summary>
      /// Builds new wrappers from the current SettingsSDK lists and starts loading them. Any ads
      /// already loaded in the old wrappers are dropped along with them.
      /// </summary>
      public override void SetValues(float InterstitialMinimalDelay, int NativeMinimalShowRate)
      {
         this.InterstitialMinimalDelay = InterstitialMinimalDelay;
         this.NativeMinimalShowRate = NativeMinimalShowRate;

         _interstitial = new DordevelInterstitialWrapper(SettingsSDK.GetAdsNetworksQueue(SettingsSDK.AdTypes.Interstitial));
         _interstitial.Load();

         _rewarded = new DordevelRewardedWrapper(SettingsSDK.GetAdsNetworksQueue(SettingsSDK.AdTypes.Rewarded));
         _rewarded.Load();
      }

      public override void ShowInterstitial()
      {
         if (!CheckInterstitialDelay())
            return;

         if (_interstitial != null && _interstitial.IsLoaded)
         {
            _interstitial.Show();
            // The time is recorded only after Show is actually called. An attempt blocked because
            // nothing was loaded does not restart the delay.
            SetInterstitialShownTime();
         }
      }

      public override void ShowRewarded(Action onComplete, Action onClose)
      {
         // If nothing is loaded, neither callback is passed on, so neither will ever fire.
         if (_rewarded != null && _rewarded.IsLoaded)
         {
            _rewarded.Show(onComplete, onClose);
         }
      }

      /// <summary>
      /// Returns true if the stored time is under 0.5 s, which includes the never-shown value of 0,
      /// or if the last show is older than the delay. Example with a delay of 5 and a last show at
      /// 12.0: at time 16.0 the test 12.0 &lt; 11.0 fails, so the ad is blocked; at time 17.5 the
      /// test 12.0 &lt; 12.5 passes, so it is allowed.
      /// </summary>
      bool CheckInterstitialDelay()
      {
         if (_lastTimeInterstitialShown < 0.5f || _lastTimeInterstitialShown < Time.time - InterstitialMinimalDelay)
            return true;
         return false;
      }

      void SetInterstitialShownTime()
      {
         _lastTimeInterstitialShown = Time.time;
      }

      public override void OnUpdate()
      {
         // Only the rewarded wrapper is ticked; the interstitial wrapper gets no per-frame update
         // here.
         if (_rewarded != null)
            _rewarded.OnUpdate();
      }
   }
}
