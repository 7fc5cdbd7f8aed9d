/*
 * Tests the player's saved data. Launch initialises SavePrefs and the player data with an id, then
 * steps a frame. Saved progress comes back after a reset on the same folder. A broken stats save
 * is logged, skipped and left as it was while the wallet still loads. Encrypted values are absent
 * from the prefs file yet read back.
 */
using System.IO;
using Data.PlayerInfo;
using Dordevel;
using Game.Objects;
using UnityEngine;
using Xunit;
using static Data.PlayerInfo.UserInfo.StatisticsInfo;
using Money = Data.PlayerInfo.UserInfo.WalletInfo.MoneyType;

namespace Game.Tests
{
    public class PlayerDataTests : EngineTest
    {
        static UserInfo Launch()
        {
            SavePrefs.Init();
            Data.PlayerInfo.Initializer.Init("123");
            Engine.Step();
            return User.Current.UserInfo;
        }

        [Fact]
        public void SavedProgressComesBackOnTheNextLaunch()
        {
            var data = Application.persistentDataPath;
            var info = Launch();
            info.Statistics.Add(ParamType.Session, 1);
            info.Statistics.Add(ParamType.GameOver, 2);
            info.Statistics.AddDestroyed(Destroyable.ObjectType.Car, 3);
            info.Wallet.Add(Money.Experience, 700);
            User.Save();

            Engine.Reset(data);
            Relaunch();
            FirstRun();
            info = User.Current.UserInfo;
            // Traced: Session 1 becomes 2 with the new launch, GameStart is 1 from FirstRun, and
            // GameOver 2, cars 3 and experience 700 are as saved.
            Assert.Equal((2, 1, 2, 3, 700), (info.Statistics.Get(ParamType.Session), info.Statistics.Get(ParamType.GameStart),
                info.Statistics.Get(ParamType.GameOver), info.Statistics.Destroyed[Destroyable.ObjectType.Car], info.Wallet.Get(Money.Experience)));
            var sent = Amplitude.Instance.UserProperties;
            // The user properties sent to analytics carry the same counts.
            Assert.Equal((2, 1, 2, 3), (sent["Session"], sent["GameStart"], sent["GameOver"], sent["DestroyedCar"]));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void BrokenSaveIsSkippedKeptAndTheRestLoads()
        {
            SavePrefs.Init();
            // A truncated stats string that cannot be parsed as JSON.
            SavePrefs.SetString("usersave_stats", "{\"Params\":", true);
            SavePrefs.SetString("usersave_wallet", "{\"Amounts\":{\"Experience\":5}}", true);
            var info = Launch();
            Assert.Equal((0, 5), (info.Statistics.Get(ParamType.Session), info.Wallet.Get(Money.Experience)));
            // The parse failure goes to the log, starting "Json", and not to the errors.
            Assert.Contains(Engine.Logs, l => l.StartsWith("Json"));
            User.Save();
            // Saving leaves the broken stats string untouched instead of overwriting it.
            Assert.Equal("{\"Params\":", SavePrefs.GetString("usersave_stats", "", true));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void EncryptedValuesAreUnreadableInThePrefsFile()
        {
            SavePrefs.Init();
            SavePrefs.SetString("plain", "open text", false);
            SavePrefs.SetString("secret", "hidden text", true);
            var file = File.ReadAllText(Path.Combine(Application.persistentDataPath, "playerprefs.json"));
            Assert.Contains("open text", file);
            // Neither the encrypted text nor its words appear in the file, though both values read
            // back.
            Assert.DoesNotContain("hidden", file);
            Assert.Equal(("open text", "hidden text"), (SavePrefs.GetString("plain", "", false), SavePrefs.GetString("secret", "", true)));
            // A missing key returns the default given.
            Assert.Equal("none", SavePrefs.GetString("missing", "none", true));
        }
    }
}
