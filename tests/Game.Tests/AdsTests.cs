/*
 * Drives the ads plugin returned by Boot through engine time and checks each ad path.
 * Interstitials go out through the MoPub unit, or through TelsaTor before that unit has loaded. A
 * rewarded ad runs only the first caller's callbacks. The native button carries a sized badge and
 * refreshes, and bad button JSON is logged and dropped. MoPubAndroid.Shown and the TelsaTor
 * counters record what each network was asked to show.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using com.dordevel.sdk;
using Dordevel;
using IDCheckerInternalDordevel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AdsTests : EngineTest
    {
        [Fact]
        public void InterstitialsShowInQueueOrderAfterTheDelayUntilDisabled()
        {
            var plugin = Boot();
            // TelsaTor already reports an interstitial loaded here, so a show routed to it would
            // register in TelsaTor.InterstitialsShown, which stays 0 below.
            Engine.Run(1);
            Assert.True(TelsaTor.InterstitialLoaded);
            plugin.ShowInterstitial();
            plugin.ShowInterstitial();
            Engine.Run(4);
            plugin.ShowInterstitial();
            // Three calls within 4 s of the first show still yield one ad, and a second has gone
            // out by 5.1 s, so the gap between shows lies between 4 and 5.1 s.
            Assert.Single(MoPubAndroid.Shown);
            Engine.Run(1.1f);
            plugin.ShowInterstitial();
            Assert.Equal(new[] { "test-mopub-interstitial", "test-mopub-interstitial" }, MoPubAndroid.Shown);
            Assert.Equal(0, TelsaTor.InterstitialsShown);

            Engine.Run(6);
            // Afterwards the interstitial reads as not loaded and the rewarded video still as
            // loaded, and a further call shows nothing.
            plugin.DisableAds();
            plugin.ShowInterstitial();
            Assert.Equal((false, true), (plugin.IsInterstitialLoaded, plugin.IsRewardedVideoLoaded));
            Assert.Equal(2, MoPubAndroid.Shown.Count);
        }

        [Fact]
        public void AnInterstitialFallsBackToDordevelAdsWhileMopubLoads()
        {
            var plugin = Boot();
            Assert.True(Engine.RunUntil(() => plugin.IsInterstitialLoaded, 1));
            plugin.ShowInterstitial();
            // One step is enough for the fallback: TelsaTor counts the interstitial while MoPub
            // has shown nothing.
            Engine.Step();
            Assert.Equal(1, TelsaTor.InterstitialsShown);
            Assert.Empty(MoPubAndroid.Shown);
            Assert.DoesNotContain(Engine.Logs, l => l.Contains("Unhandled message"));
            Assert.True(Engine.RunUntil(() => TelsaTor.InterstitialLoaded, 1));
        }

        [Theory]
        [InlineData("test-mopub-interstitial")]
        [InlineData("")] // a rewarded unit and no interstitial unit
        public void RewardedRunsTheFirstShowsCallbacksFromThePoll(string interstitialUnit)
        {
            DordevelIDSettings.Instance.SetJSON(DordevelIDSettings.Instance.JsonString.Replace("test-mopub-interstitial", interstitialUnit));
            var plugin = Boot();
            Assert.True(Engine.RunUntil(() => plugin.IsRewardedVideoLoaded, 1));
            var calls = new List<string>();
            plugin.ShowRewardedVideoAd(() => calls.Add("complete"), () => calls.Add("close"));
            // This request arrives while the first is showing; its callback never runs, and the
            // first's complete and close run in that order within 1.1 s.
            plugin.ShowRewardedVideoAd(() => calls.Add("second"));
            Assert.True(plugin.IsRewardedVideoShowing);
            Engine.Run(1.1f);
            Assert.Equal(new[] { "complete", "close" }, calls);
            Assert.Equal(new[] { "test-mopub-rewarded" }, MoPubAndroid.Shown);
            Assert.False(plugin.IsRewardedVideoShowing);
            Assert.True(Engine.RunUntil(() => plugin.IsRewardedVideoLoaded, 1));
        }

        [Fact]
        public void ALostRewardedEndClearsTheShowingStateAfterTenSeconds()
        {
            var plugin = Boot();
            Assert.True(Engine.RunUntil(() => plugin.IsRewardedVideoLoaded, 1));
            // The ad's reward and close never come back.
            foreach (var name in new[] { "OnRewardedVideoReceivedRewardEvent", "OnRewardedVideoClosedEvent" })
            {
                // With these private static events nulled, nothing reports the reward or the
                // close. Only a timeout ends the showing state, which is still set at 9.9 s and
                // cleared by 11.1 s.
                typeof(MoPubManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            plugin.ShowRewardedVideoAd(() => { });
            Engine.Run(9.9f);
            Assert.True(plugin.IsRewardedVideoShowing);
            Engine.Run(1.2f);
            Assert.False(plugin.IsRewardedVideoShowing);
        }

        [Theory]
        [InlineData(480, 800, "IconWH480")]
        [InlineData(1080, 1920, "IconWH720")]
        [InlineData(1600, 2560, "IconWH1024")]
        public void TheNativeButtonCarriesItsSizeBadgeAndClicks(int width, int height, string badgeName)
        {
            Boot();
            // The screen size picks which badge field the icon must carry, for example 1080x1920
            // gives IconWH720.
            Engine.SetScreen(width, height);
            var native = new DordevelNativeWrapper(20);
            var icon = new GameObject("Icon").AddComponent<Image>();
            var label = new GameObject("Label").AddComponent<Text>();
            Assert.Null(native.Show(icon, label));
            Engine.Step();
            var click = native.Show(icon, label);
            Assert.Equal("See also", label.text);
            var badge = new Texture2D(1, 1);
            badge.LoadImage(Convert.FromBase64String((string)typeof(DordevelNetwork)
                .GetField(badgeName, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)));
            var texture = icon.sprite.texture;
            for (var y = 0; y < badge.height; y++)
            {
                for (var x = 0; x < badge.width; x++)
                {
                    // The badge must sit in the icon's top-left corner: texture row height -
                    // badge.height + y, as row 0 is the bottom.
                    Assert.Equal(badge.GetPixel(x, y), texture.GetPixel(x, texture.height - badge.height + y));
                }
            }
            click();
            Assert.Equal(1, TelsaTor.SeeAlsoClicks);
            // With the 20 given to the constructor, the same action is returned 19 s on and a new
            // one by 20.1 s.
            Engine.Run(19);
            Assert.Same(click, native.Show(icon, label));
            Engine.Run(1.1f);
            var next = native.Show(icon, label);
            Assert.NotNull(next);
            Assert.NotSame(click, next);
        }

        [Theory]
        [InlineData("not json", "Error decode json")]
        [InlineData("{\"image\":\"\"}", "ButtonText Parse Error")]
        [InlineData("{\"text\":\"Go\"}", "ButtonImage Parse Error")]
        public void ABadButtonIsReportedAndDropped(string json, string error)
        {
            var plugin = Boot();
            var native = new DordevelNativeWrapper(20);
            // The first input isn't JSON, the second lacks text and the third lacks an image. Each
            // logs its error and leaves no button.
            plugin.GetComponent<DordevelAds>().ButtonReceiver(json);
            Assert.Contains(Engine.Logs, l => l.Contains(error));
            Assert.Null(native.Show(new GameObject().AddComponent<Image>(), new GameObject().AddComponent<Text>()));
        }
    }
}
