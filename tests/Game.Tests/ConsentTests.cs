/*
 * Boots the app with a scripted consent answer and checks what follows. The dialog is shown once
 * with the first policy link. The answer is stored in player prefs and passed to the ad and
 * analytics SDKs, after which ads load. A saved answer skips the dialog on the next launch. A
 * failing dialog counts as refusal. A second plugin from a reloaded scene removes itself.
 */
using com.dordevel.consent.gdpr;
using Dordevel;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class ConsentTests : EngineTest
    {
        [Theory]
        [InlineData("1", true)]
        [InlineData("0", false)]
        public void TheAnswerIsKeptAndTheSdkStarts(string answer, bool consent)
        {
            var plugin = Boot(answer);
            Assert.Equal((1, "https://docs.example/document/policy-one/edit"), (ContestDialog.TimesShown, ContestDialog.PolicyUrl));
            Assert.Equal("UnitySoltaVelPlugin", plugin.name);
            Assert.Equal(consent, plugin.CanShowPersonalizedAds);
            // The stored value is 1 or 0; reading back the default -1 would mean nothing was
            // saved.
            Assert.Equal(consent ? 1 : 0, PlayerPrefs.GetInt("CanShowPersonalizedAds", -1));
            Assert.NotNull(plugin.GetComponent<DordevelAds>());
            Assert.Equal((consent, !consent, "test-amplitude"), (MoPubAndroid.ConsentGranted, Amplitude.Instance.OptOut, Amplitude.Instance.ApiKey));
            // Both ad types must finish loading within one second of engine time, with no errors
            // logged.
            Assert.True(Engine.RunUntil(() => plugin.IsInterstitialLoaded && plugin.IsRewardedVideoLoaded, 1));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheNextLaunchKeepsTheAnswerWithoutAsking()
        {
            var data = Directory.CreateTempSubdirectory().FullName;
            // Both boots share one data folder, so the first boot's prefs survive the reset. The
            // second boot's scripted answer of 0 is never asked for.
            Engine.Reset(data);
            Boot("1");
            Engine.Reset(data);
            Relaunch();
            var plugin = Boot("0");
            Assert.Equal(0, ContestDialog.TimesShown);
            Assert.True(plugin.CanShowPersonalizedAds);
            Assert.Equal((true, false), (MoPubAndroid.ConsentGranted, Amplitude.Instance.OptOut));
        }

        [Fact]
        public void AFailingDialogCountsAsRefusedAndStartupGoesOn()
        {
            // With no bundle id, no policy can be looked up, so the dialog throws and consent is
            // stored as 0.
            Application.identifier = null; // no bundle id to pick the policy by: the dialog call throws
            var plugin = Boot("1");
            Assert.Equal(0, ContestDialog.TimesShown);
            Assert.False(plugin.CanShowPersonalizedAds);
            Assert.Equal(0, PlayerPrefs.GetInt("CanShowPersonalizedAds", -1));
            Assert.True(Engine.RunUntil(() => plugin.IsInterstitialLoaded, 1));
        }

        [Fact]
        public void ALaterCopyDestroysItself()
        {
            var plugin = Boot("1");
            // Reloading scene 0 creates a second plugin, which must destroy itself without showing
            // the dialog again.
            Engine.StartScene(0);
            Engine.Run(0.5f);
            Assert.Same(plugin, Assert.Single(Object.FindObjectsOfType<DordevelPlugin>()));
            Assert.Equal((0, 1), (SceneManager.GetActiveScene().buildIndex, ContestDialog.TimesShown));
        }
    }
}
