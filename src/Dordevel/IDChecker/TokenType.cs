/*
 * Enumerates the kinds of identifiers and settings the ID checker deals with: analytics and
 * attribution keys, per-platform Kochava app GUIDs, ad unit IDs for several networks, ad queue
 * settings and the app version.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Dordevel.IDChecker
{
    public enum TokenType
    {
        /// <summary>
        /// Every member has an explicit value, running from 0 to 40 without gaps, so the integer
        /// behind each name stays fixed if members are reordered; a new member needs an unused
        /// number.
        /// </summary>
        Amplitude = 0,
        Kochava_appGUID_UnityEditor = 1,
        Kochava_appGUID_iOS = 2,
        Kochava_appGUID_Android = 3,
        Kochava_appGUID_WindowsPC = 4,
        Kochava_appGUID_Linux = 5,
        Kochava_appGUID_WebGL = 6,
        Kochava_partnerName = 7,
        AdMob_Banner = 8,
        AdMob_Interstitial = 9,
        AdMob_Rewarded = 10,
        Unity = 11,
        Dordevel_Token = 12,
        Adcolony_app_id = 13,
        Adcolony_interstitial = 14,
        Adcolony_rewarded = 15,
        Vungle_app_id = 16,
        Vungle_interstitial = 17,
        Vungle_rewarded = 18,
        Facebook_banner = 19,
        Facebook_interstitial = 20,
        Chartboost_app_id = 21,
        Chartboost_app_secret = 22,
        App_version = 23,
        Queue_interstitial = 24,
        Queue_banner = 25,
        Queue_rewarded = 26,
        Tapjoy_app_id = 27,
        Tapjoy_rewarded_id = 28,
        Ironsource_appkey = 29,
        Appnext_interstitial_id = 30,
        Appnext_rewarded_id = 31,
        Queue_rewarded_for_fill = 32,
        Queue_interstitial_for_fill = 33,
        Queue_banner_for_fill = 34,
        Queue_native = 35,
        AdMob_Native = 36,
        Admob_app_id = 37,
        Mopub_interstitial = 38,
        Mopub_rewarded = 39,
        Tenjin = 40
    }
}
