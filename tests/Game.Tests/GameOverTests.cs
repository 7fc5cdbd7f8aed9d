/*
 * Drives a returning player's game (from PlayGame) to its end and checks the game-over screen, the
 * saved high score, the experience wallet, analytics events and the interstitial shown on leaving.
 * DieWithScore sets the score, kills the tank with one large hit and waits for the GameOver panel.
 * Text then finds that panel's labels by name. One test builds a ScoreEnd by hand with its own
 * slider to check the timer's drain and refill.
 */
using System;
using System.Linq;
using Data.PlayerInfo;
using Dordevel;
using Game.Objects;
using Game.UI;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class GameOverTests : EngineTest
    {
        [Fact]
        public void ScoreTimerRunsOutToGameOverThenRestart()
        {
            var tank = PlayGame();
            // Nothing here shoots or earns score, so the score timer runs out and kills the tank.
            Assert.True(Engine.RunUntil(() => !tank.IsAlive, 60));
            var died = Time.time;
            Assert.True(Engine.RunUntil(() => GameOver.Instance.gameObject.activeSelf, 5));
            // With precision 1 the gap is rounded to one decimal, so the panel must appear about 3
            // seconds after death.
            Assert.Equal(3, Time.time - died, 1);
            // The screen gets eight more seconds, so the values below are the ones it ends on.
            Engine.Run(8);

            var score = GameInfo.Instance.Score;
            Assert.True(score > 0);
            Assert.Equal(1, User.Current.UserInfo.Statistics.Get(UserInfo.StatisticsInfo.ParamType.GameOver));
            // The score sent with the last game_over event must equal the game's score.
            var sent = Amplitude.Instance.Events.Last(e => e.Name == "game_over").Properties;
            Assert.Equal(score, sent["score"]);
            Assert.Equal(GameInfo.Instance.GetDestroyed(Destroyable.ObjectType.Car).ToString(), Text("cars").text);
            Assert.Equal(score.ToString(), Text("Score").text);
            // A fresh prefs folder holds no high score, so any positive score is a new one and is
            // saved.
            Assert.True(Text("NewHighScore").gameObject.activeSelf);
            Assert.Equal(score, SavePrefs.GetInt("HighScore"));
            // Experience starts at zero on a fresh launch, so after one game it equals the score,
            // and the encrypted wallet save contains it too.
            Assert.Equal(score, User.Current.UserInfo.Wallet.Get(UserInfo.WalletInfo.MoneyType.Experience));
            Assert.Contains(score.ToString(), SavePrefs.GetString("usersave_wallet", "", true));
            Assert.Equal(Data.PlayerLevelsList.GetLevel(score).ToString(), Text("leftRank").text);

            // The scene name stays "Game" across a restart, so the restart is proven by the build
            // count rising.
            var built = Scenes.Built;
            GameOver.Instance.Restart();
            Assert.True(Engine.RunUntil(() => Scenes.Built > built && Time.timeScale == 1, 5));
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.Single(MoPubAndroid.Shown);
        }

        [Fact]
        public void MenuGoesThroughAnInterstitial()
        {
            PlayGame();
            DieWithScore(10);
            GameOver.Instance.Menu();
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Menu", 5));
            Assert.Single(MoPubAndroid.Shown);
        }

        [Fact]
        public void ScoreTimerDrainsFasterEveryIntervalAndRefillsByScore()
        {
            var end = new GameObject("ScoreEnd").AddComponent<ScoreEnd>();
            var slider = new GameObject("Bar").AddComponent<Slider>();
            Scenes.Set(end, "slider", slider);
            Scenes.Set(end, "maxSpeed", 10f);
            var ended = 0;
            end.Show(() => ended++);
            Engine.Run(10); // half of 1000 at start, less 5 a second, after 5 s less 10 a second
            // Traced: 500 − 5 × 5 − 10 × 5 = 425 of 1000 gives 0.425.
            Assert.Equal(0.425f, slider.value, 0.002f);
            end.UpdateScore(100);
            end.UpdateScore(1000); // 900 more: full
            Engine.Run(5);
            // From full, five seconds at the maxSpeed of 10 a second drain 50, leaving 950 of
            // 1000.
            Assert.Equal(0.95f, slider.value, 0.002f);
            Assert.True(Engine.RunUntil(() => ended > 0, 100));
            // The extra second checks that the callback fires once when the bar empties and is not
            // called again.
            Engine.Run(1);
            Assert.Equal(1, ended);
        }

        /// <summary>
        /// A saved 0 is beaten by 1000 and replaced; a saved 100000 is not, so it stays and the
        /// label stays hidden.
        /// </summary>
        [Theory]
        [InlineData(0, true)]
        [InlineData(100000, false)]
        public void NewHighScoreOnlyAboveTheSavedOne(int saved, bool beaten)
        {
            PlayGame();
            SavePrefs.SetInt("HighScore", saved);
            DieWithScore(1000);
            Assert.Equal(beaten, Text("NewHighScore").gameObject.activeSelf);
            Assert.Equal(beaten ? GameInfo.Instance.Score : saved, SavePrefs.GetInt("HighScore"));
        }

        [Fact]
        public void ExperienceStepsUpEveryLevelItReaches()
        {
            PlayGame();
            var wallet = User.Current.UserInfo.Wallet;
            wallet.Add(UserInfo.WalletInfo.MoneyType.Experience, 450);
            DieWithScore(1100);
            Engine.Run(15);
            // Levels take 500, then 1000, then 1500 experience.
            var exp = wallet.Get(UserInfo.WalletInfo.MoneyType.Experience) - 1500;
            // Traced: 450 + 1100 = 1550 passes 500 (level 2) and 1500 (level 3), leaving 50 of the
            // 1500 needed for level 4. Only the levels reached by this game send ReachLevel
            // events.
            Assert.Equal(new[] { "ReachLevel_2", "ReachLevel_3" }, Amplitude.Instance.Events.Select(e => e.Name).Where(n => n.StartsWith("ReachLevel")));
            Assert.Equal("3", Text("leftRank").text);
            Assert.Equal("4", Text("rightRank").text);
            Assert.Equal($"{exp}/1500", Text("levelScore").text);
            Assert.Equal(exp / 1500f, GameOver.Instance.GetComponentInChildren<Slider>().value, 3);
        }

        static void DieWithScore(int score)
        {
            GameInfo.Instance.Score = score;
            // The hit of 10000 is far above the tank's 100 health, so one hit kills it.
            GameInfo.Instance.PlayerTank.Hit(10000, null);
            Assert.True(Engine.RunUntil(() => GameOver.Instance.gameObject.activeSelf, 5));
        }

        static Text Text(string name)
        {
            // Inactive children are searched too, so hidden labels such as NewHighScore are found.
            // A missing name gives null.
            return Array.Find(GameOver.Instance.GetComponentsInChildren<Text>(true), t => t.name == name);
        }
    }
}
