// Stand-in for the SDK's Java side (com.dordevel.sdk.TelsaTor): licence verdict, interstitials, user id, events, "see also" button.
using System;
using System.Collections.Generic;
using System.IO;
using com.unity3d.player;
using Newtonsoft.Json;
using UnityEngine;

namespace com.dordevel.sdk
{
    public class TelsaTor
    {
        public static string SeeAlsoText = "See also";
        public static bool InterstitialLoaded;
        public static int InterstitialsShown;
        public static int SeeAlsoClicks;
        public static readonly List<string[]> Events = new List<string[]>();
        static string user;

        static TelsaTor()
        {
            Engine.Resetting += () =>
            {
                SeeAlsoText = "See also";
                InterstitialLoaded = false;
                InterstitialsShown = SeeAlsoClicks = 0;
                Events.Clear();
                user = null;
            };
        }

        // Returns the anti-piracy verdict. The licence cannot be verified off the device, so it always refuses: cracked.
        public static bool init(android.app.Activity activity, string token, bool isDebug, bool isPersonalizedEnabled)
        {
            return true;
        }

        public static void loadInterstitial()
        {
            Engine.Post(() => InterstitialLoaded = true);
        }

        public static bool isInterstitialLoaded()
        {
            return InterstitialLoaded;
        }

        public static void showInterstitial(string objectName, string methodName)
        {
            if (!InterstitialLoaded)
                return;
            InterstitialLoaded = false;
            InterstitialsShown++;
            UnityPlayer.UnitySendMessage(objectName, methodName, "ad_closed");
        }

        public static string getUser()
        {
            return user ?? (user = Guid.NewGuid().ToString("N"));
        }

        public static void logEvent(string name) => Log(name);
        public static void logEvent(string name, string parameter1) => Log(name, parameter1);
        public static void logEvent(string name, string parameter1, string parameter2) => Log(name, parameter1, parameter2);
        public static void logEvent(string name, string parameter1, string parameter2, string parameter3) => Log(name, parameter1, parameter2, parameter3);
        public static void logEvent(string name, string parameter1, string parameter2, string parameter3, string parameter4) => Log(name, parameter1, parameter2, parameter3, parameter4);

        static void Log(params string[] parameters)
        {
            Events.Add(parameters);
            Debug.Log("TelsaTor event: " + string.Join(", ", parameters));
        }

        // Sends the button back as JSON: its text and a blank placeholder image (base64 PNG).
        public static void loadSeeAlso(string objectName, string methodName)
        {
            byte[] image = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "StubData", "see_also_blank.png"));
            string json = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { "text", SeeAlsoText },
                { "image", Convert.ToBase64String(image) }
            });
            UnityPlayer.UnitySendMessage(objectName, methodName, json);
        }

        public static void clickSeeAlso()
        {
            SeeAlsoClicks++;
        }
    }
}
