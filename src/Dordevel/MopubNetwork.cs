/*
 * Drives MoPub interstitial and rewarded ads on Android, one ad unit each. OnInitInterstitial and
 * then OnInitRewarded read the unit ids and start the SDK once, and the SDK-initialised callback
 * loads plugins and requests the first ads. OnBeginLoadInterstitial and OnBeginLoadRewarded
 * subscribe MoPubManager handlers that keep the loading and loaded flags current and reload after
 * failure, expiry or close, while the readiness checks just read those flags. The show methods
 * record which kind was shown so OnApplicationFocus can request a fresh ad of that kind.
 */
using System;
using UnityEngine;
using IDChecker = Dordevel.IDChecker;

namespace Dordevel
{
    public class MopubNetwork: NetworkSingleton,INetworkInterstitial, INetworkRewarded
    {
        private bool isInterstitialEnabled;
        private bool isRewardedEnabled;
        private bool isInterstitialLoaded;
        private bool isRewardedLoaded;
        private Action onComplete;
        private Action onClose;
        private String interstitialAdUnit;
        private String rewardedAdUnit;
        private bool isInterstitialLoading;
        private bool isRewardedLoading;
        /// <summary>
        /// 0 means nothing shown since the last focus, 1 an interstitial and 2 a rewarded video.
        /// The show methods set it and OnApplicationFocus clears it.
        /// </summary>
        private int lastShownAdKind;
        /// <summary>
        /// Becomes true only inside the SDK-initialised callback, so a second Init before that
        /// callback fires would start the SDK again.
        /// </summary>
        private bool isInited;
        private void Init(string adUnityToInit)
        {
            if (!isInited)
            {
                // The SDK is configured with the listed mediated networks and with the first
                // enabled unit, which is the interstitial one when it exists.
                var config = new MoPubBase.SdkConfiguration
                {
                    AdUnitId = adUnityToInit,
                    MediatedNetworks = new MoPubBase.MediatedNetwork[]
                    {
                        new MoPubBase.SupportedNetwork.AdMob(),
                        new MoPubBase.SupportedNetwork.Unity(),
                        new MoPubBase.SupportedNetwork.AppLovin(),
                        new MoPubBase.SupportedNetwork.Facebook(),
                        new MoPubBase.SupportedNetwork.IronSource(),
                    }
                };
                // Consent is granted or revoked from the plugin's personalized-ads setting before
                // the SDK is initialised.
                if (DordevelLocator.getPlugin().CanShowPersonalizedAds)
                {
                    MoPubAndroid.PartnerApi.GrantConsent();
                }
                else
                {
                    MoPubAndroid.PartnerApi.RevokeConsent();
                }
                MoPubAndroid.InitializeSdk(config);

                // The handler is attached after InitializeSdk is called. It loads plugins only for
                // the enabled units, then requests both ad kinds.
                MoPubManager.OnSdkInitializedEvent += (string adUnit) =>
                {
                    if (isInterstitialEnabled)
                    {
                        MoPubAndroid.LoadInterstitialPluginsForAdUnits(new string[] { interstitialAdUnit });
                    }
                    if (isRewardedEnabled)
                    {
                        MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(new string[] { rewardedAdUnit });
                    }

                    isInited = true;

                    //Once the rewarded and interstitial have been loaded, we can request an ad
                    LoadInterstitial();
                    LoadRewarded();
                };
            }
        }
        
        /* INetworkInterstitial*/
        public void OnInitInterstitial() {
            interstitialAdUnit = IDChecker.DordevelIDChecker.GetTokenByType(IDChecker.TokenType.Mopub_interstitial);
            // An empty or missing id disables interstitials, and then this method neither starts
            // the SDK nor requests anything.
            isInterstitialEnabled = !String.IsNullOrEmpty(interstitialAdUnit);
            isInterstitialLoading = false;
            
            if (isInterstitialEnabled)
            {
                Init(interstitialAdUnit);
            }
        }

        void LoadInterstitialIfNotLoaded()
        {
            if (!isInterstitialLoaded)
            {
                LoadInterstitial();
            }
        }

        /// <summary>
        /// The loading flag stops overlapping requests, so the 30-second retry, the expiry and
        /// dismiss handlers and the focus reload can all call this freely. The loaded flag is
        /// cleared first, so IsInterstitialReady reads false until the loaded event arrives.
        /// </summary>
        void LoadInterstitial()
        {
            if (isInterstitialLoading)
            {
                return;
            }

            isInterstitialLoaded = false;
            isInterstitialLoading = true;

            MoPubAndroid.RequestInterstitialAd(interstitialAdUnit);

            Debug.Log(GetType().Name + " interstitial ads begin to load...");
        }

        /// <summary>
        /// Each call adds another set of handlers to the MoPubManager events, so calling it twice
        /// runs every handler twice per event. Every handler ignores events for other ad units.
        /// </summary>
        public void OnBeginLoadInterstitial()
        {
            //Add methods for subscriptions
            MoPubManager.OnInterstitialFailedEvent += (adUnit, error) =>
            {
                if (adUnit != interstitialAdUnit)
                {
                    return;
                }

                // Clearing the loading flag lets the delayed retry pass LoadInterstitial's guard;
                // the retry is skipped if an ad has loaded in the meantime.
                isInterstitialLoading = false;

                //Try reload in 30 sec
                DordevelLocator.getPlugin().ExecuteWithDelay(30f,LoadInterstitialIfNotLoaded);

                Debug.Log(GetType().Name + " interstitial ads failed to load... " + error);
            };

            MoPubManager.OnInterstitialLoadedEvent += adUnit =>
            {
                if (adUnit != interstitialAdUnit)
                {
                    return;
                }

                isInterstitialLoading = false;
                isInterstitialLoaded = true;

                Debug.Log(GetType().Name + " interstitial ads loaded...");
            };

            MoPubManager.OnInterstitialExpiredEvent += adUnit =>
            {
                if (adUnit != interstitialAdUnit)
                {
                    return;
                }
                
                LoadInterstitial();
            };

            MoPubManager.OnInterstitialDismissedEvent += adUnit =>
            {
                if (adUnit != interstitialAdUnit)
                {
                    return;
                }

                LoadInterstitial();
            };
        }

        /// <summary>
        /// Reports only the loaded flag, which stays true after ShowInterstitial until the dismiss
        /// handler or the focus reload clears it.
        /// </summary>
        public bool IsInterstitialReady()
        {
            Debug.Log("MopubNetwork IsInterstitialReady");
            return isInterstitialLoaded;
        }


        public void ShowInterstitial()
        {
            Debug.Log(GetType().Name + " interstitial show...");
            lastShownAdKind = 1;
            MoPubAndroid.ShowInterstitialAd(interstitialAdUnit);
        }

        public bool IsInterstitialEnabled()
        {
            return isInterstitialEnabled;
        }


        //INetworkRewarded
        public void OnInitRewarded(Action onComplete, Action onClose)
        {
            // These callbacks are read by the rewarded handlers: onComplete runs on the reward
            // event and onClose on the close event, and either may be null.
            this.onComplete = onComplete;
            this.onClose = onClose;
            rewardedAdUnit = IDChecker.DordevelIDChecker.GetTokenByType(IDChecker.TokenType.Mopub_rewarded);
            isRewardedEnabled = !String.IsNullOrEmpty(rewardedAdUnit);
            isRewardedLoading = false;

            // OnInitInterstitial, run first, has started the SDK when there is an interstitial unit.
            if (isRewardedEnabled && !isInterstitialEnabled)
            {
                Init(rewardedAdUnit);
            }
        }

        void LoadRewardedIfNotLoaded()
        {
            if (!isRewardedLoaded)
            {
                LoadRewarded();
            }
        }

        /// <summary>
        /// Same guard and flag reset as LoadInterstitial, applied to the rewarded unit.
        /// </summary>
        void LoadRewarded()
        {
            if (isRewardedLoading)
            {
                return;
            }
            
            isRewardedLoaded = false;
            isRewardedLoading = true;
            
            MoPubAndroid.RequestRewardedVideo(rewardedAdUnit);

            Debug.Log(GetType().Name + " rewarded ads begin to load...");
        }

        public void OnBeginLoadRewarded()
        {
            //Add methods for subscriptions
            MoPubManager.OnRewardedVideoFailedEvent += (adUnit, error) =>
            {
                if (adUnit != rewardedAdUnit)
                {
                    return;
                }

                isRewardedLoading = false;
                
                // Retries after 30 seconds, but only if no rewarded video has loaded by then.
                DordevelLocator.getPlugin().ExecuteWithDelay(30f,LoadRewardedIfNotLoaded);

                Debug.Log(GetType().Name + " rewarded ads failed to load... " + error);
            };

            MoPubManager.OnRewardedVideoLoadedEvent += adUnit =>
            {
                if (adUnit != rewardedAdUnit)
                {
                    return;
                }

                isRewardedLoaded = true;
                isRewardedLoading = false;

                Debug.Log(GetType().Name + " rewarded ads loaded...");
            };
            
            MoPubManager.OnRewardedVideoExpiredEvent += adUnit =>
            {
                if (adUnit != rewardedAdUnit)
                {
                    return;
                }
                
                LoadRewarded();
            };

            // LoadRewarded, which clears the loaded flag, runs only after onClose returns.
            MoPubManager.OnRewardedVideoClosedEvent += adUnit =>
            {
                if (adUnit != rewardedAdUnit)
                {
                    return;
                }

                if(onClose!=null)
                    onClose();

                LoadRewarded();
            };

            // The reward and its value are ignored; the event only triggers onComplete.
            MoPubManager.OnRewardedVideoReceivedRewardEvent += (adUnit, reward, rewardValue) =>
            {
                if (adUnit != rewardedAdUnit)
                {
                    return;
                }

                Debug.Log(GetType().Name + " rewarded shown...");

                if(onComplete!=null)
                    onComplete();
            };
        }

        public bool IsRewardedReady()
        {
            return isRewardedLoaded;
        }


        public void ShowRewarded()
        {
            Debug.Log(GetType().Name + " rewarded show...");
            lastShownAdKind = 2;
            MoPubAndroid.ShowRewardedVideo(rewardedAdUnit);
        }

        public bool IsRewardedEnabled()
        {
            return isRewardedEnabled;
        }

        /// <summary>
        /// Example: after ShowRewarded sets kind 2, regaining focus schedules LoadRewarded in 0.5
        /// seconds and resets the kind to 0, so a later focus change schedules nothing. If the
        /// close handler has already started a request, the loading guard makes the delayed call
        /// return early.
        /// </summary>
        public void OnApplicationFocus()
        {
            Debug.Log("OnApplicationFocus " + lastShownAdKind);
            if (lastShownAdKind == 2)
            {
                DordevelLocator.getPlugin().ExecuteWithDelay(0.5f,LoadRewarded);
            } 
            else if (lastShownAdKind == 1)
            {
                DordevelLocator.getPlugin().ExecuteWithDelay(0.5f,LoadInterstitial);
            }

            lastShownAdKind = 0;
        }
    }
}
