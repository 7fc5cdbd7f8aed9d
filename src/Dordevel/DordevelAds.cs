/*
 * Bridges the game to an Android Java SDK class through Unity's JNI wrappers. Init resolves the
 * current activity and stores the class in the static sdk field, which every later call uses, so
 * Init must run first. Interstitial and button requests pass GAME_OBJECT_NAME and a method name so
 * the Java side can reply by object and method name with strings to MessageHandler and
 * ButtonReceiver. Button replies are decoded from JSON into a DordevelButton and handed to the
 * callback stored by LoadButton.
 */
using Dordevel.Ads;

namespace Dordevel
{
    using UnityEngine;
	using System;
	using Ads;
	using Util;

	[RequireComponent(typeof(DordevelPlugin))]
	public class DordevelAds : MonoBehaviour
	{
		/// <summary>
		/// Raised from MessageHandler when the Java side reports "ad_closed"; with no subscribers
		/// the message is dropped.
		/// </summary>
		public event Action OnAdClosed;

        public const string GAME_OBJECT_NAME = "UnitySoltaVelPlugin";

        private bool dummyAdShow = false;

        /// <summary>
        /// Set in the Inspector and forwarded as the debug flag of the Java init call.
        /// </summary>
        [SerializeField]
        private bool isDebug;
        
        public void Init(string sdkToken, bool isPersonalizedEnabled)
        {
            AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
                .GetStatic<AndroidJavaObject>("currentActivity");

            // Stored in a static field shared by all instances; every other member dereferences
            // it, so Init must be called before any of them.
            sdk = new AndroidJavaClass("com.dordevel.sdk.TelsaTor");
                        
            var res = sdk.CallStatic<bool>("init", activity, sdkToken, isDebug, isPersonalizedEnabled);
            
            // The boolean returned by the Java init becomes SettingsSDK.isCracked, and a true
            // value makes SettingsSDK.isLegalVersion false.
            SettingsSDK.isCracked = res;
            
            Debug.Log("WA SDK Init res = " + res);
        }

        /// <summary>
        /// Receives string messages from the Java side after ShowAd; only "ad_closed" is
        /// recognized, and anything else is logged as an error.
        /// </summary>
        public void MessageHandler(string message)
        {
            if (message == "ad_closed")
            {
                if (OnAdClosed != null)
                    OnAdClosed();
                else
                    return;
            }
            else
            {
                Debug.LogError("Unhandled message : " + message);
            }
        }

        /// <summary>
        /// Receives the JSON reply requested by LoadButton; both "text" and "image" keys are
        /// required, and a missing key aborts without invoking the callback.
        /// </summary>
        public void ButtonReceiver(string buttonData)
        {
            var dict = Ads.Json.Deserialize(buttonData) as System.Collections.Generic.Dictionary<string, object>;

            if (dict == null)
            {
                Debug.LogError("Error decode json");
                return;
            }

            var button = new DordevelButton();

            object textPart = "";
            if (dict.TryGetValue("text", out textPart))
            {
                button.Text = textPart as string;
            }
            else
            {
                Debug.LogError("ButtonText Parse Error");
                return;
            }

            object imagePart = "";
            if (dict.TryGetValue("image", out imagePart))
            {
                var texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            
                // The image value is base64; an invalid string makes Convert.FromBase64String
                // throw, while a LoadImage failure is only logged and the texture is still
                // assigned.
                byte[] bytes = Convert.FromBase64String(imagePart as string);

                if (bytes != null && !texture.LoadImage(bytes))
                {
                    Debug.LogError("ButtonImage Load Error");
                }
            
                button.Texture = texture;
            }
            else
            {
                Debug.LogError("ButtonImage Parse Error");
                return;
            }

            // A click on the button goes through RunButtonAction to the Java click method.
            button.Action = RunButtonAction;

            if (onButtonLoadedCallback != null)
            {
                onButtonLoadedCallback(button);
            }
        }

        private Action<DordevelButton> onButtonLoadedCallback;
        /// <summary>
        /// Stores the callback before asking Java to load, replacing any earlier one, so only the
        /// latest caller receives the next ButtonReceiver result.
        /// </summary>
        public void LoadButton(Action<DordevelButton> onButtonLoadedCallback)
        {
            Debug.Log("LoadButton android");
            
            this.onButtonLoadedCallback = onButtonLoadedCallback;
            sdk.CallStatic("loadSeeAlso", GAME_OBJECT_NAME, "ButtonReceiver");
        }
        
        void RunButtonAction()
        {
            sdk.CallStatic("clickSeeAlso");
        }
        
        public void LoadInterstitial()
        {
            sdk.CallStatic("loadInterstitial");
        }

        public void ShowAd()
        {
            // Names MessageHandler as the method that later receives "ad_closed" for this
            // interstitial.
            sdk.CallStatic("showInterstitial", GAME_OBJECT_NAME, "MessageHandler");
        }

        /// <summary>
        /// Queries the Java side on every read; nothing is cached.
        /// </summary>
        public bool isAdReady
        {
            get
            {
                return sdk.CallStatic<bool>("isInterstitialLoaded");
            }
        }

        static AndroidJavaClass sdk;

        public String GetUserIds()
        {
            return sdk.CallStatic<string>("getUser");
        }
   
        /// <summary>
        /// These overloads send the event name with zero to four string parameters to the same Java
        /// logEvent method.
        /// </summary>
        public void SendEvent(String name)
        {
            sdk.CallStatic("logEvent",name);
        }

        public void SendEvent(String name, String parameter1)
        {
            sdk.CallStatic("logEvent",name, parameter1);
        }

        public void SendEvent(String name, String parameter1, string parameter2)
        {
            sdk.CallStatic("logEvent",name, parameter1, parameter2);
        }

        public void SendEvent(String name, String parameter1, String parameter2, String parameter3)
        {
            sdk.CallStatic("logEvent",name, parameter1, parameter2, parameter3);
        }

        public void SendEvent(String name, String parameter1, String parameter2, String parameter3, String parameter4)
        {
            sdk.CallStatic("logEvent",name, parameter1, parameter2, parameter3, parameter4);
        }
    }
}
