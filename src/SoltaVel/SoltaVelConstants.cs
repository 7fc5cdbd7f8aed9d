/*
 * Collects the string constants used by the tools that assemble this SDK. It holds asset and
 * package paths, Gradle template and Android manifest text, define symbol names, storage keys, and
 * lists of script and plugin names. The lists are split into a GP set and an AM set, following the
 * section comments. All members are static readonly fields, so they are set once when the class is
 * first used.
 */
using System.Collections.Generic;

namespace SoltaVel
{
    public static class SoltaVelConstants
    {
        //Common
        public static readonly string PATH_COMMON_MOPUB_PACKAGE = "Assets/Dordevel/Packages/Common/Mopub.unitypackage";
        /// <summary>
        /// Each service has a package path in the shared Common folder; Kochava, Facebook and
        /// Tenjin also have a separate classes package.
        /// </summary>
        public static readonly string PATH_COMMON_ADMOB_PACKAGE = "Assets/Dordevel/Packages/Common/Admob.unitypackage";
        public static readonly string PATH_COMMON_KOCHAVA_PACKAGE = "Assets/Dordevel/Packages/Common/Kochava.unitypackage";
        public static readonly string PATH_COMMON_KOCHAVA_CLASSES = "Assets/Dordevel/Packages/Common/KochavaClasses.unitypackage";
        public static readonly string PATH_COMMON_FACEBOOK_PACKAGE = "Assets/Dordevel/Packages/Common/Facebook.unitypackage";
        public static readonly string PATH_COMMON_FACEBOOK_CLASSES = "Assets/Dordevel/Packages/Common/FacebookClasses.unitypackage";

        public static readonly string PATH_COMMON_TENJIN_PACKAGE = "Assets/Dordevel/Packages/Common/Tenjin.unitypackage";
        public static readonly string PATH_COMMON_TENJIN_CLASSES = "Assets/Dordevel/Packages/Common/TenjinClasses.unitypackage";

        /// <summary>
        /// Two versions of the Gradle template, told apart only by the 2017 and 2018 suffixes.
        /// PATH_DEX_CONFIG_CORRECT_NAME is the plain file name without a suffix.
        /// </summary>
        public static readonly string PATH_DEX_CONFIG_2017 = "Assets/Dordevel/Packages/Common/mainTemplate.gradle.2017";
        public static readonly string PATH_DEX_CONFIG_2018 = "Assets/Dordevel/Packages/Common/mainTemplate.gradle.2018";
        public static readonly string PATH_DEX_CONFIG_CORRECT_NAME = "mainTemplate.gradle";

        /// <summary>
        /// The multidex string is the origin string plus an android:name attribute for
        /// MultiDexApplication. Because the origin string is a prefix of the multidex one,
        /// searching for the origin also matches a manifest that already contains the multidex
        /// version.
        /// </summary>
        public static readonly string DEX_MANIFEST_NAME_ORIGIN = "application android:theme=\"@style/UnityThemeSelector\"";
        public static readonly string DEX_MANIFEST_NAME_MULTIDEX = "application android:theme=\"@style/UnityThemeSelector\" android:name=\"android.support.multidex.MultiDexApplication\"";
        public static readonly string PATH_MANIFEST_NAME = "AndroidManifest.xml";

        /// <summary>
        /// Names of define symbols. Each constant holds the exact symbol text, so any change must
        /// match every place that tests the symbol.
        /// </summary>
        public static readonly string SDK_USE_KOCHAVA = "USE_KOCHAVA";
        public static readonly string SDK_USE_FACEBOOK = "USE_FACEBOOK";
        public static readonly string SDK_USE_TENJIN = "USE_TENJIN";
        public static readonly string SDK_DEBUG_DEFINE = "SDK_DEBUG_MODE";
        public static readonly string SDK_TEST_ADS_DEFINE = "SDK_TEST_ADS";
        public static readonly string SDK_SHOW_FPS_DEFINE = "SDK_SHOW_FPS";
        public static readonly string SDK_SHOW_CONSOLE_DEFINE = "SDK_SHOW_CONSOLE";
        public static readonly string SDK_CUSTOM_NETWORK_LIST_DEFINE = "CUSTOM_NETWORK_LIST";
        public static readonly string SDK_GDPR_EXTENDED_SCENE = "USE_GDPR_EXTENDED_SCENE";

        /// <summary>
        /// A shared prefix for per-network symbols; for example, adding the suffix ADMOB would give
        /// ENABLE_NETWORK_ADMOB.
        /// </summary>
        public static readonly string NETWORK_DEFINE_BASE = "ENABLE_NETWORK_";

        //GP
        public static readonly string PATH_ADS_WRAPPERS = "Assets/Dordevel/Ads/Scripts/Networks/";
        public static readonly string PATH_ADS_SCRIPTS = "Assets/Dordevel/Ads/Scripts/";
        public static readonly string PATH_ANDROID_PLUGINS = "Assets/Plugins/Android/";
        /// <summary>
        /// This folder name starts with a dot, and Unity skips such folders when importing assets.
        /// </summary>
        public static readonly string PATH_ANDROID_PLUGINS_UNWANTED = "Assets/Editor/WAmazonSDK/Classes/GpFree/Plugins/.Android/";
        /// <summary>
        /// File names of the network scripts and ad-type wrapper scripts for the GP set, stored
        /// without paths.
        /// </summary>
        public static readonly List<string> GP_NETWORK_WRAPPERS = new List<string>()
        {
            "AdmobNetwork.cs",
            "UnityNetwork.cs",
            "DordevelNetwork.cs",
            "MopubNetwork.cs",
            "ApplovinNetwork"
        };
        public static readonly List<string> GP_ADS_TYPES_WRAPPERS = new List<string>()
        {
            "DordevelInterstitialWrapper.cs",
            "DordevelRewardedWrapper.cs",
            "DordevelNativeWrapper.cs",
            "DordevelBannerWrapper.cs"
        };
        /// <summary>
        /// Several vendors appear in more than one spelling or casing, and each spelling is a
        /// separate entry. The last two names are also listed in GP_ANDROID_PLUGINS_DIRS.
        /// </summary>
        public static readonly List<string> GP_ANDROID_PLUGINS = new List<string>()
        {
            "Admob",
            "Unityads",
            "UnityAds",
            "adcolony",
            "Adcolony",
            "AdColony",
            "vungle",
            "Vungle",
            "applovin",
            "Applovin",
            "GoogleMobileAdsPlugin",
            "GoogleMobileAdsAdColonyMediation"
        };

        /// <summary>
        /// The subset of plugin names above that are listed as directories.
        /// </summary>
        public static readonly List<string> GP_ANDROID_PLUGINS_DIRS = new List<string>()
        {
            "GoogleMobileAdsPlugin",
            "GoogleMobileAdsAdColonyMediation"
        };

        public static readonly string NETWORKS_FACTORY = "NetworksFactory.cs";
        public static readonly string DORDEVEL_PLUGIN = "DordevelPlugin.cs";

        /// <summary>
        /// The name of the storage key for the flag that says whether a GDPR request is needed.
        /// </summary>
        public static readonly string SAVE_KEY_NEED_GDPR_REQUEST = "needGdprRequest";


        //AM
        public static readonly string PATH_GP_ADS_WRAPPERS = "Assets/Editor/WAmazonSDK/Classes/GpFree/Dordevel/Ads/Scripts/Networks/";
        /// <summary>
        /// Script copies kept under Assets/Editor. Unity compiles anything under an Editor folder
        /// into editor-only assemblies, so these copies are not included in player builds.
        /// </summary>
        public static readonly string PATH_GP_ADS_SCRIPTS = "Assets/Editor/WAmazonSDK/Classes/GpFree/Dordevel/Ads/Scripts/";

        public static readonly string PATH_GP_FREE_CLASSES = "Assets/Dordevel/Packages/GpFree/MopubNetwork.unitypackage";

        public static readonly string PATH_AM_FREE_CLASSES = "Assets/Dordevel/Packages/AmFree/AdmobNetwork.unitypackage";

        /// <summary>
        /// Key names for the bundle value of each set; BUNDLE_EMPTY_TEXT is the placeholder text.
        /// </summary>
        public static readonly string BUNDLE_GP_KEY = "bundle_gp_key";
        public static readonly string BUNDLE_AM_KEY = "bundle_am_key";
        public static readonly string BUNDLE_EMPTY_TEXT = "NO BUNDLE";

        public static readonly string PATH_AM_ADDITIONAL_ADCOLONY = "Assets/AdColony/";

        public static readonly string PATH_AM_PACKAGES = "Assets/Editor/WAmazonSDK/Packages/";
        public static readonly string PATH_AM_ADS_WRAPPERS = "Assets/Editor/WAmazonSDK/Classes/AmFree/Dordevel/Ads/Scripts/Networks/";
        public static readonly string PATH_AM_ADS_SCRIPTS = "Assets/Editor/WAmazonSDK/Classes/AmFree/Dordevel/Ads/Scripts/";

        /// <summary>
        /// These paid paths contain exactly the same strings as PATH_AM_ADS_WRAPPERS and
        /// PATH_AM_ADS_SCRIPTS.
        /// </summary>
        public static readonly string PATH_AM_PAID_ADS_WRAPPERS = "Assets/Editor/WAmazonSDK/Classes/AmFree/Dordevel/Ads/Scripts/Networks/";
        public static readonly string PATH_AM_PAID_ADS_SCRIPTS = "Assets/Editor/WAmazonSDK/Classes/AmFree/Dordevel/Ads/Scripts/";
        /// <summary>
        /// The AM lists are shorter than the GP lists. The AM wrappers have no banner wrapper, and
        /// the plugins list has only lowercase names.
        /// </summary>
        public static readonly List<string> AM_NETWORK_WRAPPERS = new List<string>()
        {
            "AdColonyNetwork.cs",
            "VungleNetwork.cs",
        };
        public static readonly List<string> AM_ADS_TYPES_WRAPPERS = new List<string>()
        {
            "DordevelInterstitialWrapper.cs",
            "DordevelRewardedWrapper.cs",
            "DordevelNativeWrapper.cs",
        };
        public static readonly List<string> AM_ANDROID_PLUGINS = new List<string>()
        {
            "adcolony",
            "vungle",
        };
    }
}
