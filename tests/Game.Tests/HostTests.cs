/*
 * Runs the host program twice on one data folder. The first launch gives consent, drags and plays
 * 70 seconds to a game over. After Relaunch resets the statics, the second launch finds the
 * tutorial done, goes to the menu and counts a second session.
 */
using System.IO;
using Data.PlayerInfo;
using Dordevel;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class HostTests : EngineTest
    {
        [Fact]
        public void FirstLaunchPlaysToGameOverAndTheSecondGoesToMenu()
        {
            var data = Directory.CreateTempSubdirectory().FullName;
            // Main returns 0 when the run finishes.
            Assert.Equal(0, Program.Main(new[] { "--consent", "yes", "--drag", "400,0", "--data", data, "--seconds", "70" }));
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.Empty(Engine.Errors);
            Assert.Equal(1, SavePrefs.GetInt("Tutorial_State", 0));
            var experience = User.Current.UserInfo.Wallet.Get(UserInfo.WalletInfo.MoneyType.Experience);
            Assert.True(experience > 0);
            Assert.Equal(experience, SavePrefs.GetInt("HighScore", 0));

            // Statics go back to launch values, but the saved data stays in the same folder for
            // the second run.
            Relaunch();
            Assert.Equal(0, Program.Main(new[] { "--data", data, "--seconds", "10" }));
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Equal(2, User.Current.UserInfo.Statistics.Get(UserInfo.StatisticsInfo.ParamType.Session));
            Assert.Empty(Engine.Errors);
        }
    }
}
