/*
 * Sets up a single persistent Unity object that puts ad and analytics startup behind a GDPR
 * consent step, then exposes ad display and event sending as thin forwards. Awake renames the
 * object, fetches its AnalyticsManager and runs PreInit. PreInit keeps the first instance,
 * destroys later duplicates, and either shows the Android consent dialog or skips it when an
 * earlier answer is stored. Each consent outcome raises OnGdprDialogClosed, whose handlers request
 * the next build scene and then run Init. Init fills the ad and analytics network queues from
 * tokens held by DordevelIDChecker, creates the AdsManager and starts a one-second poll of it. The
 * ad members and GetUserIds use objects created in Init, so callers must wait until consent has
 * closed.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Dordevel.IDChecker;
using Dordevel.Util;
using SoltaVel;

namespace Dordevel
{
    /// <summary>
    /// Must sit on a GameObject that also has an AnalyticsManager, because Awake fetches it with
    /// GetComponent and every analytics forward calls through it.
    /// </summary>
    public class DordevelPlugin : MonoBehaviour, IDordevel
    {
        [HideInInspector]
        [SerializeField]
        bool ShowDordevelAdsWithoutDelay;
        
        [Tooltip("Amplitude инитится по id, зашитому в приложение (не выкачивается с сервера по старту)")]
        [SerializeField] float InterstitialMinimalDelay = 5;
        [SerializeField] int NativeMinimalShowRate = 20;

        /// <summary>
        /// Found or added in Init and null before then, so GetUserIds needs Init to have run.
        /// </summary>
        private DordevelAds _dordevelAds;

        /// <summary>
        /// Set only after InitAfterQueueLoaded has built the ads manager; from then on, Init and
        /// InitAfterQueueLoaded return at once.
        /// </summary>
        private bool _inited;
        /// <summary>
        /// Keeps PreInit from redoing event setup and the consent step on the surviving instance.
        /// </summary>
        private bool _preInited;

        /// <summary>
        /// Holds the first plugin whose PreInit ran; because it is static it outlives scene loads
        /// and lets later copies see that they are duplicates.
        /// </summary>
        private static DordevelPlugin _instance;

        private AnalyticsManager _analyticsManager;

        /// <summary>
        /// Assigned in InitAfterQueueLoaded; null until the consent step has closed and Init has
        /// run.
        /// </summary>
        private AbstractAdsManager _adsManager;

        private float _lastTimeInterstitialShown;

        /// <summary>
        /// These properties, like the other ad members, call _adsManager directly and so need Init
        /// to have completed.
        /// </summary>
        public bool IsInterstitialLoaded => _adsManager.IsInterstitialLoadedMethod();

        public bool IsRewardedVideoLoaded => _adsManager.IsRewardedVideoLoadedMethod();

        public bool IsRewardedVideoShowing => _adsManager.IsRewardedVideoShowingMethod();

        /// <summary>
        /// Set through SetShowPersonalizeAds, and at startup restored from the
        /// "CanShowPersonalizedAds" PlayerPrefs key when a saved request answer exists.
        /// </summary>
        public bool CanShowPersonalizedAds { get; private set; }

        public GameObject GetGameObject()
        {
            return gameObject;
        }
        
        /// <summary>
        /// Java class handle, created only when the consent dialog must be shown; ShowDialog calls
        /// through it.
        /// </summary>
        AndroidJavaClass contestDialogClass;
        [SerializeField] bool needGdprRequest = true;
 
        /// <summary>
        /// PlayerPrefs has no bool type, so the value is stored as 1 or 0; a missing key reads as
        /// 1, so an app that never saved an answer still asks.
        /// </summary>
        private bool savedNeedGdprRequest
        {
            get => PlayerPrefs.GetInt(SoltaVelConstants.SAVE_KEY_NEED_GDPR_REQUEST, 1) == 1;
            set => PlayerPrefs.SetInt(SoltaVelConstants.SAVE_KEY_NEED_GDPR_REQUEST, value ? 1 : 0);
        }

        private void Awake()
        {
            // ShowDialog passes gameObject.name to the Java dialog as the target for its answer,
            // so this name is the one OnPolicyCheckerClosed is reached through.
            gameObject.name = "UnitySoltaVelPlugin";

            // Fetched in Awake, before consent, so analytics calls reach this manager from the
            // start; if the object has no AnalyticsManager, this stays null.
            _analyticsManager = GetComponent<AnalyticsManager>();
            
            InitSdkAdditional();
            PreInit();
        }

        private void InitSdkAdditional()
        {
        }

        /// <summary>
        /// Loads the scene at the next build index after the active one, if the build has one.
        /// </summary>
        private void LoadNextScene()
        {
            int currentSceneIndex = UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;
            // Example: with the active scene at build index 0 and three scenes in the build, index
            // 1 loads; at index 2 the test 3 < 3 fails and nothing loads.
            if (currentSceneIndex + 1 < UnityEngine.SceneManagement.SceneManager.sceneCountInBuildSettings)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene(currentSceneIndex + 1);
            }
        }

        private void InitEvents()
        {
            // Order matters: the next scene is requested first, and Init runs after it in the same
            // invoke. LoadScene finishes on a later frame, and DontDestroyOnLoad keeps this
            // object, so Init's setup survives the switch.
            OnGdprDialogClosed += LoadNextScene;
            OnGdprDialogClosed += Init;
        }
        private void ClearEvents()
        {
            // Mirrors InitEvents, so a destroyed plugin leaves no handlers on its own event.
            OnGdprDialogClosed -= LoadNextScene;
            OnGdprDialogClosed -= Init;
        }

        private void PreInit()
        {
            // Runs in every PreInit, even on a duplicate about to be destroyed; true when the
            // installer name matches the Google Play one, ignoring case.
            SettingsSDK.isInstalledFromStore = Application.installerName.
                Equals(SettingsSDK.InstallerNameForStore(SettingsSDK.StoreTypes.GooglePlay), StringComparison.OrdinalIgnoreCase);
            // The first instance is kept; any later one destroys its whole GameObject and stops
            // before touching events or consent.
            if (_instance == null)
            {
                _instance = this;
            }
            else if (_instance != this)
            { 
                Destroy(gameObject);
                return;
            }

            if (_preInited)
                return;

            _preInited = true;
            InitEvents();
            // Keeps the plugin alive across the scene load that the closed event triggers.
            DontDestroyOnLoad(gameObject);
            // If the consent step throws, personalised ads are turned off and startup goes on as
            // if the dialog had closed; the request key is not saved on this path, so the next
            // launch tries the dialog again.
            try
            {
                TryShowPolicyDialog();
            }
            catch (Exception)
            {
                SetShowPersonalizeAds(false);
                OnGdprDialogClosed();
            }
        }

        /// <summary>
        /// Raised once the consent step is settled; InitEvents subscribes LoadNextScene and Init,
        /// so raising it both switches scene and starts the SDKs.
        /// </summary>
        public event Action OnGdprDialogClosed;

        public void Init()
        {
            // Stops a second raise of the closed event from building the ad manager and analytics
            // queue again.
            if (_inited) return;
            
            // An existing DordevelAds component is reused, so the object never gets a second one.
            _dordevelAds = gameObject.GetComponent<DordevelAds>();

            if (_dordevelAds == null)
            {
                _dordevelAds = gameObject.AddComponent<DordevelAds>();
            }

            InitAfterQueueLoaded();
            InitAnalytics();
        }

        private void InitAnalytics()
        {
            // initAnalyticsQueue returns true in every case, so SetValues always follows the queue
            // build.
            if (initAnalyticsQueue())
            {
                _analyticsManager.SetValues();
            }
        }
        
        private bool initAnalyticsQueue() {
            SettingsSDK.AddToAnalyticsNetworkQueue(AnalyticsNetwork.Dordevel);
            foreach (AnalyticsNetwork analyticsNetwork in SettingsSDK.GetAnalyticsToInitList()) {
                // A network joins the queue only if a non-empty token exists under its lowercased
                // enum name, e.g. Amplitude looks up "amplitude". Dordevel is always queued first.
                if (DordevelIDChecker.GetTokenByName(analyticsNetwork.ToString().ToLower()).Length > 0) {
                    SettingsSDK.AddToAnalyticsNetworkQueue(analyticsNetwork);
                }
            }
            return true;
        }
        
        private bool InitAdsQueues()
        {
            foreach (AdNetwork adNetwork in SettingsSDK.GetInterstitialToInitList())
            {
                // Token keys are the lowercased network name plus a type suffix, e.g.
                // "..._interstitial". A network whose name lowercases to "dordevelads" is queued
                // for interstitials even without a token.
                if (DordevelIDChecker.GetTokenByName(adNetwork.ToString().ToLower() + "_interstitial").Length > 0
                    || adNetwork.ToString().ToLower().Equals("dordevelads"))
                {
                    SettingsSDK.AddToAdsNetworkQueue(SettingsSDK.AdTypes.Interstitial, adNetwork);
                }
            }

            // Rewarded and banner queues follow the same token rule with the "_rewarded" and
            // "_banner" suffixes, and neither has an exception for any network.
            foreach (AdNetwork adNetwork in SettingsSDK.GetRewardedToInitList())
            {
                if (DordevelIDChecker.GetTokenByName(adNetwork.ToString().ToLower() + "_rewarded").Length > 0)
                {
                    SettingsSDK.AddToAdsNetworkQueue(SettingsSDK.AdTypes.Rewarded, adNetwork);
                }
            }

            foreach (AdNetwork adNetwork in SettingsSDK.GetBannerToInitList())
            {
                if (DordevelIDChecker.GetTokenByName(adNetwork.ToString().ToLower() + "_banner").Length > 0)
                {
                    SettingsSDK.AddToAdsNetworkQueue(SettingsSDK.AdTypes.Banner, adNetwork);
                }
            }

            // Always true; InitAfterQueueLoaded tests it before creating the AdsManager.
            return true;
        }

        private void InitAfterQueueLoaded()
        {
            if (_inited)
                return;

            if (InitAdsQueues())
            {
                // Created only after all three ad queues have been filled above.
                _adsManager = new AdsManager(InterstitialMinimalDelay, NativeMinimalShowRate);

                // Polls _adsManager.OnUpdate once a second, starting one second from now; _inited
                // is set after this so no later Init starts a second repeat.
                InvokeRepeating(nameof(CheckRewardEvent), 1f, 1f);
                _inited = true;
            }
        }

        private void CheckRewardEvent()
        {
            _adsManager.OnUpdate();
        }
        
        /// <summary>
        /// Forwards only to DisableInterstitialAds; this method leaves rewarded and banner calls
        /// alone.
        /// </summary>
        public void DisableAds()
        {
            _adsManager.DisableInterstitialAds();
        }

        private bool CheckInterstitialDelay()
        {
            if ((_lastTimeInterstitialShown < 0.5f || _lastTimeInterstitialShown < Time.time - InterstitialMinimalDelay))
            {
                return true;
            }

            return false;
        }

        private void SetInterstitialShownTime()
        {
            _lastTimeInterstitialShown = Time.time;
        }

        public void ShowInterstitial()
        {
            _adsManager.ShowInterstitial();
        }

        public void ShowRewardedVideoAd(Action onComplete, Action onClose = null)
        {
            _adsManager.ShowRewarded(onComplete, onClose);
        }
        
        public Action ShowNativeOn(Image icon, Text label)
        {
            return null;
        }

        public void SendSessionStart(Dictionary<string, object> dict)
        {
            _analyticsManager.SessionStart(dict);
        }

        public void setUserProperties(Dictionary<string, object> dict)
        {
            _analyticsManager.setUserProperties(dict);
        }

        /// <summary>
        /// Each SendEvent pair differs only in taking one target, with Amplitude as the default, or
        /// a params list of targets; all of them pass straight to AnalyticsManager.
        /// </summary>
        public void SendEvent(string name, Dictionary<string, object> dict, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
        {
            _analyticsManager.SendEvent(name, dict, targetNetwork);
        }

        public void SendEvent(string name, Dictionary<string, object> dict, params AnalyticsNetwork[] targetNetworks)
        {
            _analyticsManager.SendEvent(name, dict, targetNetworks);
            
        }

        public void SendEvent(string name, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
        {
            _analyticsManager.SendEvent(name, targetNetwork);
        }

        public void SendEvent(string name, params AnalyticsNetwork[] targetNetworks)
        {
            _analyticsManager.SendEvent(name, targetNetworks);
        }

        public void SendEvent(string name, string parameter1, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
        {
            _analyticsManager.SendEvent(name, parameter1, targetNetwork);
        }

        public void SendEvent(string name, string parameter1, params AnalyticsNetwork[] targetNetworks)
        {
            _analyticsManager.SendEvent(name, parameter1, targetNetworks);
        }
        
        public void SendEvent(string name, string parameter1, string parameter2, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
        {
            _analyticsManager.SendEvent(name, parameter1, parameter2, targetNetwork);
        }

        public void SendEvent(string name, string parameter1, string parameter2, params AnalyticsNetwork[] targetNetworks)
        {
            _analyticsManager.SendEvent(name, parameter1, parameter2, targetNetworks);
        }
        
        public void SendEvent(string name, string parameter1, string parameter2, string parameter3, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
        {
            _analyticsManager.SendEvent(name, parameter1, parameter2, parameter3, targetNetwork);
        }

        public void SendEvent(string name, string parameter1, string parameter2, string parameter3, params AnalyticsNetwork[] targetNetworks)
        {
            _analyticsManager.SendEvent(name, parameter1, parameter2, parameter3, targetNetworks);
        }
        
        public void SendEvent(string name, string parameter1, string parameter2, string parameter3, string parameter4, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
        {
            _analyticsManager.SendEvent(name, parameter1, parameter2, parameter3, parameter4, targetNetwork);
        }

        public void SendEvent(string name, string parameter1, string parameter2, string parameter3, string parameter4, params AnalyticsNetwork[] targetNetworks)
        {
            _analyticsManager.SendEvent(name, parameter1, parameter2, parameter3, parameter4, targetNetworks);
        }

        /// <summary>
        /// These overloads forward the same way; whatever decides whether an event goes out is
        /// inside AnalyticsManager.SendEventIfAppLegal.
        /// </summary>
        public void SendEventIfAppLegal(string name, Dictionary<string, object> dict)
        {
            _analyticsManager.SendEventIfAppLegal(name, dict);
        }

        public void SendEventIfAppLegal(string p1, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
        {
            _analyticsManager.SendEventIfAppLegal(p1, targetNetwork);
        }

        public void SendEventIfAppLegal(string p1, params AnalyticsNetwork[] targetNetworks)
        {
            _analyticsManager.SendEventIfAppLegal(p1, targetNetworks);
        }

        public void SendEventIfAppLegal(string p1, string p2, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
        {
            _analyticsManager.SendEventIfAppLegal(p1, p2, targetNetwork);
        }

        public void SendEventIfAppLegal(string p1, string p2, params AnalyticsNetwork[] targetNetworks)
        {
            _analyticsManager.SendEventIfAppLegal(p1, p2, targetNetworks);
        }

        public void SendEventIfAppLegal(string p1, string p2, string p3, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
        {
            _analyticsManager.SendEventIfAppLegal(p1, p2, p3, targetNetwork);
        }

        public void SendEventIfAppLegal(string p1, string p2, string p3, params AnalyticsNetwork[] targetNetworks)
        {
            _analyticsManager.SendEventIfAppLegal(p1, p2, p3, targetNetworks);
        }

        public void SendEventIfAppLegal(string p1, string p2, string p3, string p4, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
        {
            _analyticsManager.SendEventIfAppLegal(p1, p2, p3, p4, targetNetwork);
        }

        public void SendEventIfAppLegal(string p1, string p2, string p3, string p4, params AnalyticsNetwork[] targetNetworks)
        {
            _analyticsManager.SendEventIfAppLegal(p1, p2, p3, p4, targetNetworks);
        }

        public void SendEventIfAppLegal(string p1, string p2, string p3, string p4, string p5, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
        {
            _analyticsManager.SendEventIfAppLegal(p1, p2, p3, p4, p5, targetNetwork);
        }

        public void SendEventIfAppLegal(string p1, string p2, string p3, string p4, string p5, params AnalyticsNetwork[] targetNetworks)
        {
            _analyticsManager.SendEventIfAppLegal(p1, p2, p3, p4, p5, targetNetworks);
        }

        public void SendEventLevelReached(int levelIndex)
        {
           _analyticsManager.LevelReached(levelIndex);
        }

        public void SendEventRewardRequested(string rewardType)
        {
            _analyticsManager.RewardRequested(rewardType);
        }
        
        public void SendEventRewardReceived(string rewardType)
        {
            _analyticsManager.RewardReceived(rewardType);
        }
        
        public void SendEventNewCreatureWasOpened(string creatureInfo)
        {
            _analyticsManager.NewCreatureWasOpened(creatureInfo);
        }

        /// <summary>
        /// Needs Init to have run, since _dordevelAds is assigned there.
        /// </summary>
        public string GetUserIds()
        {
            return _dordevelAds.GetUserIds();
        }

        /// <summary>
        /// Null actions are dropped; otherwise the action runs later on the main thread through a
        /// coroutine on this object.
        /// </summary>
        public void ExecuteWithDelay(float seconds, Action action)
        {
            if (action == null) return;
            StartCoroutine(InternalExecute(seconds, action));
        }

        System.Collections.IEnumerator InternalExecute(float seconds, Action action)
        {
            // WaitForSeconds counts scaled time, so while Time.timeScale is 0 the action waits
            // until time resumes.
            yield return new WaitForSeconds(seconds);
            action();
        }
        
        private void TryShowPolicyDialog()
        {
            // A saved answer overrides the Inspector value and restores the consent kept with it.
            // Until the key exists, needGdprRequest keeps its serialized value.
            if (PlayerPrefs.HasKey(SoltaVelConstants.SAVE_KEY_NEED_GDPR_REQUEST))
            {
                needGdprRequest = savedNeedGdprRequest;
                CanShowPersonalizedAds = PlayerPrefs.GetInt("CanShowPersonalizedAds", 0) == 1;
            }
            // Example: on first launch with no saved key and the Inspector set to true, the dialog
            // shows. After any answer, OnPolicyCheckerClosed saves the request as done, so the
            // next launch goes straight to the event.
            if (needGdprRequest && !CanShowPersonalizedAds)
            {
                // Kept in contestDialogClass because ShowDialog calls its static showDialog.
                contestDialogClass = new AndroidJavaClass("com.dordevel.consent.gdpr.ContestDialog");
                ShowDialog(false, res =>
                {
                    SetShowPersonalizeAds(res);
                    needGdprRequest = false;
                    OnGdprDialogClosed();
                });
            }
            else
            {
                OnGdprDialogClosed();
            }
        }

        private void ShowDialog(bool forceAsk, Action<bool> onClose)
        {
            bool hideUntilResponse = false;
            // Gets the current Android activity from UnityPlayer's static currentActivity, which
            // the dialog gets as its host.
            AndroidJavaObject curActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            // Passes the host activity, forceAsk, hideUntilResponse (always false here), the
            // policy URL from SettingsSDK, and this object's name plus "OnPolicyCheckerClosed" as
            // the place the Java side reports its answer.
            contestDialogClass.CallStatic("showDialog", curActivity, forceAsk, hideUntilResponse, SettingsSDK.GetPolicyUrl(), gameObject.name, "OnPolicyCheckerClosed");
        }
        
        /// <summary>
        /// Takes the Java answer as a string: exactly "1" grants personalised ads, and anything
        /// else denies them. It then saves that the request is done, so later launches skip the
        /// dialog, and raises the closed event.
        /// </summary>
        private void OnPolicyCheckerClosed(string message)
        {
            SetShowPersonalizeAds(message == "1");
            needGdprRequest = savedNeedGdprRequest = false;
            OnGdprDialogClosed();
        }
        
        private void SetShowPersonalizeAds(bool canShow)
        {
            CanShowPersonalizedAds = canShow;
            // Saved so that TryShowPolicyDialog can restore it on a later launch, once the request
            // key also exists.
            PlayerPrefs.SetInt("CanShowPersonalizedAds", CanShowPersonalizedAds ? 1 : 0);
        }
        
        /// <summary>
        /// Asks RootChecker again on every read; nothing is cached.
        /// </summary>
        public bool isRooted => RootChecker.IsRootedDevice(); 
        /// <summary>
        /// Reports the flag that PreInit set from the installer name.
        /// </summary>
        public bool installSource => SettingsSDK.isInstalledFromStore;
        public bool isCracked => SettingsSDK.isCracked;
        
        void OnDestroy()
        {
            // Removes the handlers that InitEvents added.
            ClearEvents();
        }

    }
}
