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

        public static void logEvent(string p1) => Log(p1);
        public static void logEvent(string p1, string p2) => Log(p1, p2);
        public static void logEvent(string p1, string p2, string p3) => Log(p1, p2, p3);
        public static void logEvent(string p1, string p2, string p3, string p4) => Log(p1, p2, p3, p4);
        public static void logEvent(string p1, string p2, string p3, string p4, string p5) => Log(p1, p2, p3, p4, p5);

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
