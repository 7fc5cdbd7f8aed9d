/*
 * Checks the ad plugin's bookkeeping. The locator builds a single plugin object that carries its
 * ads component and is reused on later calls. Custom ids are read out of a JSON string. The
 * version check reports failure when the SDK files hold nothing usable. The policy link is chosen
 * by the bundle identifier's prefix.
 */
using System.IO;
using Dordevel;
using SoltaVel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BookkeepingTests : EngineTest
    {
        [Fact]
        public void GetPluginCreatesOnePluginWithDordevelAdsAndKeepsIt()
        {
            var plugin = (DordevelPlugin)DordevelLocator.getPlugin();
            // Half a second of frames runs before the checks, so they see the plugin after its
            // startup and not only as first created.
            Engine.Run(0.5f);
            Assert.Same(plugin, DordevelLocator.getPlugin());
            Assert.Same(plugin, Assert.Single(Object.FindObjectsOfType<DordevelPlugin>()));
            Assert.NotNull(plugin.GetGameObject().GetComponent<DordevelAds>());
            plugin.SendEvent("e");
            Assert.Equal("e", Assert.Single(Amplitude.Instance.Events).Name);
        }

        [Fact]
        public void CustomIdsAreReadFromTheirJson()
        {
            DordevelCustomID.Instance.SetJSON("{\"Kochava\":\"k\",\"Tenjin\":\"t\"}");
            // A key that is absent from the JSON reads back as an empty string, as the third key
            // does here.
            Assert.Equal(("k", "t", ""), (DordevelCustomID.Instance.kochavaKey, DordevelCustomID.Instance.TenjinKey, DordevelCustomID.Instance.facebookKey));
        }

        [Fact]
        public void UnknownSdkFilesGiveNoVersion()
        {
            var before = Directory.GetCurrentDirectory();
            // Each listed SDK file is written into a fresh temporary Assets tree and holds only
            // the single character x, so no version can be read from any of them.
            var root = Directory.CreateTempSubdirectory().FullName;
            foreach (var file in new[] { "Dordevel/Ads/Scripts/DordevelPlugin.cs", "Dordevel/Ads/Scripts/SettingsSDK.cs",
                         "Dordevel/Ads/Scripts/SDKTools.cs", "Editor/SdkSettingsWindow.cs", "Editor/SdkInfo.txt" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, "Assets", file)));
                File.WriteAllText(Path.Combine(root, "Assets", file), "x");
            }
            try
            {
                // The file paths are relative, so the working directory is switched to the temp
                // root. The finally block always restores it, or later tests would run in the
                // wrong folder.
                Directory.SetCurrentDirectory(root);
                Assert.Equal("UNABLE TO DEFINE VERSION", new VersionHandler().Version);
            }
            finally
            {
                Directory.SetCurrentDirectory(before);
            }
        }

        /// <summary>
        /// The prefix is matched without regard to case, as the upper-case second row shows. Any
        /// identifier with no known prefix falls back to the third policy.
        /// </summary>
        [Theory]
        [InlineData("com.dordevel.tankrunner", "policy-one")]
        [InlineData("COM.Selrarel.game", "policy-one")]
        [InlineData("com.cytetix.game", "policy-two")]
        [InlineData("com.welvenex.game", "policy-three")]
        [InlineData("org.other.game", "policy-three")]
        public void ThePolicyUrlFollowsTheBundlePrefix(string identifier, string policy)
        {
            Application.identifier = identifier;
            Assert.Equal("https://docs.example/document/" + policy + "/edit", SettingsSDK.GetPolicyUrl());
        }
    }
}
