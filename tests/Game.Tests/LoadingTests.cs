/*
 * Tests LoadLevel's loading screen. On a first launch it holds time at 0 while the Game scene
 * loads, sends Session_Start, fills its slider and then hides. When shown by hand with a note, it
 * keeps even a tween on unscaled time from moving. It waits for LoadComplete before hiding and
 * restoring time, and RestartLevel shows it again and rebuilds the current scene.
 */
using DG.Tweening;
using Default;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LoadingTests : EngineTest
    {
        static string Scene => SceneManager.GetActiveScene().name;

        [Fact]
        public void FirstLaunchLoadsTheGameBehindTheLoadingScreen()
        {
            Scenes.Register();
            Engine.StartScene(0);
            Assert.True(Engine.RunUntil(() => Scene == "Loading", 5));
            Engine.Step();
            var screen = Object.FindObjectOfType<LoadLevel>();
            Assert.Equal(0, Time.timeScale);
            Assert.False(screen.GetComponentInChildren<Text>(true).gameObject.activeSelf);
            var events = Amplitude.Instance.Events;
            // The first event of a first launch is Session_Start numbered 1, and the user property
            // Session is 1 as well.
            Assert.Equal(("Session_Start", 1), (events[0].Name, events[0].Properties["Num"]));
            Assert.Equal(1, Amplitude.Instance.UserProperties["Session"]);

            Assert.True(Engine.RunUntil(() => Scene == "Game", 1));
            Assert.Equal(1, screen.GetComponentInChildren<Slider>().value);
            Assert.True(Engine.RunUntil(() => !screen.gameObject.activeSelf, 2));
            Assert.Equal(1, Time.timeScale);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ShowNoteFreezeAndRestart()
        {
            Scenes.Register();
            Engine.StartScene(3);
            Engine.Step();
            var tweened = 0f;
            DOVirtual.Float(0, 1, 1, v => tweened = v).SetUpdate(true);
            var built = Scenes.Built;
            LoadLevel.Show("Menu", "Hold on");
            var screen = Object.FindObjectOfType<LoadLevel>();
            var note = screen.GetComponentInChildren<Text>();
            Assert.Equal(("Hold on", 0f), (note.text, Time.timeScale));
            // The target scene is built once while the screen stays up.
            Assert.True(Engine.RunUntil(() => Scenes.Built == built + 1, 1));
            Assert.True(screen.gameObject.activeSelf);
            Assert.Equal(0, tweened);

            // The screen hides only after LoadComplete, and time runs again.
            LoadLevel.LoadComplete();
            Assert.True(Engine.RunUntil(() => !screen.gameObject.activeSelf, 2));
            Assert.Equal(1, Time.timeScale);

            // RestartLevel shows the screen at once and rebuilds the active scene, Menu, once
            // more.
            LoadLevel.RestartLevel();
            Assert.True(screen.gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => Scenes.Built == built + 2, 1));
            Assert.Equal("Menu", Scene);
            Assert.Empty(Engine.Errors);
        }
    }
}
