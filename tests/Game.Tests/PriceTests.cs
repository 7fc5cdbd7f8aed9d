/*
 * Checks that ad prices cached in PlayerPrefs are parsed and merged with the list the test price
 * server sends. Prices are looked up by the placement string that the receiver's loaded callbacks
 * get. Cache entries are separated by semicolons and hold a name, a flag and a price. The server
 * runs on its own thread, so the test steps the engine until the list changes, and it stops the
 * server in finally so a failed assertion doesn't leave it running.
 */
using System.Diagnostics;
using System.Threading;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PriceTests : EngineTest
    {
        const string Key = "_lastLoadedPrices32525756rdfb33b43b";

        [Fact]
        public void CachedPricesMergeWithTheServersListAndPriceLoadedPlacements()
        {
            // Only the first two entries parse: "junk" lacks fields and "bad" has no numeric
            // price, so Prices starts at length 2. The leading space before the second entry
            // doesn't stop its lookup, since it still yields 0.1.
            PlayerPrefs.SetString(Key, "cached|1|0.5; test-mopub-interstitial|1|0.1;junk;bad|1|x");
            PriceServer.Start();
            try
            {
                Engine.RegisterScene("Boot", Scenes.Boot);
                Engine.RegisterScene("Next", () => { });
                Engine.StartScene(0);
                var receiver = Object.FindObjectOfType<MopubReceiver>();
                receiver.OnInterstitialLoaded("test-mopub-interstitial|1");
                Assert.Equal((2, 0.1f), (receiver.Prices.Length, receiver.InterstitialPrice));

                // The server answers on its own thread, in real time.
                for (var clock = Stopwatch.StartNew(); receiver.Prices.Length == 2 && clock.ElapsedMilliseconds < 5000; Thread.Sleep(5))
                {
                    Engine.Step();
                }
                // The cache is rewritten with exactly the server's three entries. The final length
                // of 4 shows the cached-only entry kept beside them, with the duplicated
                // interstitial replaced by the server's 0.85.
                Assert.Equal("test-mopub-interstitial|1|0.85;test-mopub-rewarded|1|2.40;test-mopub-interstitial-backup|0|0.40",
                    PlayerPrefs.GetString(Key, ""));
                receiver.OnInterstitialLoaded("test-mopub-interstitial|1");
                receiver.OnRewardedLoaded("test-mopub-rewarded|1");
                Assert.Equal((0.85f, 2.4f), (receiver.InterstitialPrice, receiver.RewardedPrice));
                // The cached-only placement keeps its cached 0.5. A rewarded key with flag 0
                // matches no entry, so its price falls to 0.
                receiver.OnInterstitialLoaded("cached|1");
                receiver.OnRewardedLoaded("test-mopub-rewarded|0");
                Assert.Equal((0.5f, 0f, 4), (receiver.InterstitialPrice, receiver.RewardedPrice, receiver.Prices.Length));
            }
            finally
            {
                PriceServer.Stop();
            }
        }
    }
}
