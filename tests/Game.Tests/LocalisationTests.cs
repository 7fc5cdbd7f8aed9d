/*
 * Tests that ToggleLanguage switches Localizator's language, that the choice survives a reset on
 * the same data folder, and which language it starts from. Also checks NameGenerator's player
 * numbers and its bot names from the shipped list.
 */
using System.Linq;
using Default;
using Dordevel;
using Dordevel.Helpers.Extensions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LocalisationTests : EngineTest
    {
        static void Toggle() => new GameObject("Example").AddComponent<Example>().ToggleLanguage();

        [Fact]
        public void ToggleSwitchesTheShippedTextsAndIsKept()
        {
            Toggle();
            // "sec" comes back in Russian, and an unknown key comes back as it is.
            Assert.Equal(("сек", "no_such_key"), ("sec".localized(), "no_such_key".localized()));
            // Keeping the same persistent folder while resetting statics stands for a second
            // launch.
            Engine.Reset(Application.persistentDataPath);
            Relaunch();
            Assert.Equal(SystemLanguage.Russian, Localizator.GetLanguage());
            Toggle();
            Assert.Equal(SystemLanguage.English, Localizator.GetLanguage());
        }

        /// <summary>
        /// A German system toggles to Russian, and a Russian one to English.
        /// </summary>
        [Theory]
        [InlineData(SystemLanguage.German, SystemLanguage.Russian)]
        [InlineData(SystemLanguage.Russian, SystemLanguage.English)]
        public void ToggleStartsFromTheSystemLanguage(SystemLanguage system, SystemLanguage toggled)
        {
            Application.systemLanguage = system;
            Toggle();
            Assert.Equal(toggled, Localizator.GetLanguage());
        }

        [Fact]
        public void NamesArePlayerNumbersAndShippedBotNames()
        {
            var names = NameGenerator.Instance;
            var shipped = Resources.Load<TextAsset>("BotNames").text.Split('\n');
            for (var i = 0; i < 50; i++)
            {
                var player = names.GetPlayerName();
                Assert.StartsWith("Player#", player);
                // The number after the seven characters of "Player#" must lie from 2759 to 98461.
                Assert.InRange(int.Parse(player.Substring(7)), 2759, 98461);
                Assert.Contains(names.GetBotName(), shipped);
            }
        }
    }
}
