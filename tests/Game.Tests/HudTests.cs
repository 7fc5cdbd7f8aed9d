/*
 * Tests the HUD pieces. Some run inside the Game scene, and most are built by hand, with
 * Scenes.Set writing a named field and Scenes.Ui adding a UI child. The tests cover the aim lines,
 * the hit warning's fade, the health bar, and the ammo counter with its "+N" pop-up. They also
 * cover the weapon cursor, text helpers, background scaling, the FPS overlay, and the static
 * blur's texture handling.
 */
using System.Linq;
using System.Reflection;
using Default;
using Default.StaticBlur;
using Game.Objects;
using Game.Objects.Tanks;
using Game.Tutorial;
using Game.UI;
using Host;
using SoltaVel;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class HudTests : EngineTest
    {
        const Data.Weapon.Purpose Basic = Data.Weapon.Purpose.Basic;

        [Fact]
        public void GameSceneDrawsTheAimLineAndFlashesHits()
        {
            Scenes.Register();
            Engine.StartScene(0);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Game", 5));
            // The tutorial is hidden and the time scale set to 1, so later runs advance game time.
            Engine.Run(0.5f);
            Object.FindObjectOfType<TutorialController>().Hide();
            Engine.Step();
            Time.timeScale = 1;
            var weapons = GameInfo.Instance.PlayerTank.WeaponController;
            Vector3 from = weapons.Weapons[Basic].WeaponObject.ShootPoint.position, to = weapons.GetPoint(Basic);
            var lines = Object.FindObjectOfType<WeaponLineCursor>().GetComponentsInChildren<LineRenderer>();
            // The first line goes from the shoot point to the aim point. The second continues 100
            // units further in the same direction.
            Assert.Equal(new[] { from, to, to, to + 100 * (to - from).normalized },
                lines.SelectMany(l => new[] { l.GetPosition(0), l.GetPosition(1) }));

            var cam = Camera.main.transform;
            var warning = Object.FindObjectOfType<HitWarning>();
            // The hit lies 0.6 ahead of and 0.8 to the right of the camera. After 0.25 s the first
            // image carries the 0.6 share and the last the 0.8, and by 0.75 s all have faded to
            // zero.
            warning.HitByPoint(cam.position + cam.forward * 0.6f + cam.right * 0.8f);
            Engine.Run(0.25f);
            Assert.Equal("0.6 0.0 0.0 0.8", Alphas(warning));
            Engine.Run(0.5f);
            Assert.Equal("0.0 0.0 0.0 0.0", Alphas(warning));
        }

        [Fact]
        public void HealthBarAndAmmoCounterFromTheirPrefabsShowTheTank()
        {
            Scenes.Register();
            var tank = new GameObject("Tank").AddComponent<Tank>();
            // Health 20 of 80 gives the 0.25 slider value, the red-to-green colour at 0.25, and
            // "20/80".
            Scenes.Set(tank, "maxHealth", 80f);
            Scenes.Set(tank, "health", 20f);
            var weapons = tank.WeaponController = tank.gameObject.AddComponent<WeaponController>();
            weapons.enabled = false;
            weapons.Weapons[Basic] = new WeaponController.WeaponInfo { Ammo = 5 };

            var bar = HealthBar.Create();
            bar.Init(tank);
            Assert.Equal(0.25f, bar.GetComponentInChildren<Slider>().value);
            Assert.Equal(Color.Lerp(Color.red, Color.green, 0.25f), bar.GetComponentInChildren<Image>().color);
            Assert.Equal("20/80", bar.GetComponentInChildren<Text>().text);
            Scenes.Set(tank, "health", 80f);
            // One step lets the bar pick up the tank's new health.
            Engine.Step();
            Assert.Equal(Color.green, bar.GetComponentInChildren<Image>().color);
            Assert.Equal("80/80", bar.GetComponentInChildren<Text>().text);

            var counter = AmmoCounter.Create();
            counter.Init(tank);
            var texts = counter.GetComponentsInChildren<Text>(true);
            Assert.Equal("5", texts[0].text);
            Assert.False(texts[1].gameObject.activeSelf);
            weapons.AddAmmo(Basic, 3);
            weapons.AddAmmo(Basic, -1);
            // Traced: 5 + 3 − 1 = 7. The pop-up still shows "+3", so the loss does not replace the
            // gain.
            Assert.Equal("7", texts[0].text);
            Assert.Equal("+3", texts[1].text);
            Assert.True(texts[1].gameObject.activeSelf);
            // The pop-up is almost fully visible at 0.15 s, gone after 3 more seconds, and sits at
            // the counter's position.
            Engine.Run(0.15f);
            Assert.True(texts[1].color.a > 0.9f);
            Engine.Run(3);
            Assert.Equal(0, texts[1].color.a);
            Assert.Equal(texts[0].transform.position, texts[1].transform.position);
        }

        static string Alphas(HitWarning warning)
        {
            return string.Join(" ", warning.GetComponentsInChildren<Image>().Select(i => i.color.a.ToString("0.0")));
        }

        /// <summary>
        /// Rows: reload 0.5 colours 2 of 4 segments, 2 colours all 4, −1 none. A point in front of
        /// the camera lands at (1080, 1920) on the half-scaled canvas, and one behind it is parked
        /// at (−100, −100).
        /// </summary>
        [Theory]
        [InlineData(0.5f, 10f, 2, 1080f, 1920f)]
        [InlineData(2f, -10f, 4, -100f, -100f)]
        [InlineData(-1f, 10f, 0, 1080f, 1920f)]
        public void WeaponCursorColoursTheReloadAndFollowsTheAimPoint(float reload, float z, int reloaded, float x, float y)
        {
            var camera = new GameObject("Camera", typeof(Camera));
            camera.tag = "MainCamera";
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(CanvasScaler));
            canvas.transform.localScale = Vector3.one / 2;
            var cursor = Scenes.Ui<WeaponCursor>(canvas, "Cursor");
            var target = Scenes.Ui<CanvasGroup>(cursor.gameObject, "Target").GetComponent<RectTransform>();
            var images = Enumerable.Range(0, 4).Select(i => Scenes.Ui<Image>(target.gameObject, "Segment")).ToArray();
            Scenes.Set(cursor, "cursorTransform", target);
            Scenes.Set(cursor, "reloadColor", Color.red);
            // Init takes three functions read each frame: the reload fraction, the aim point, and
            // a third that returns 0 here.
            cursor.Init(() => reload, () => new Vector3(0, 0, z), () => 0);
            Engine.Step();
            Assert.Equal(reloaded, images.Count(i => i.color == Color.red));
            Assert.Equal(new Vector2(x, y), target.anchoredPosition);
        }

        [Fact]
        public void TextDoublerCopiesItsParentsText()
        {
            var parent = new GameObject("Score", typeof(RectTransform)).AddComponent<Text>();
            parent.text = "12";
            var doubler = Scenes.Ui<Text>(parent.gameObject, "Doubler");
            doubler.gameObject.AddComponent<TextDoubler>();
            // The copy happens as soon as the component is added, and later changes follow within
            // a frame.
            Assert.Equal("12", doubler.text);
            parent.text = "345";
            Engine.Step();
            Assert.Equal("345", doubler.text);
        }

        /// <summary>
        /// The font shrinks with the text between MaxSize and MinSize: 4 letters keep 40, 16 give
        /// 25, and 100 hit the floor of 10.
        /// </summary>
        [Theory]
        [InlineData(4, 40)]
        [InlineData(16, 25)]
        [InlineData(100, 10)]
        public void NameTextFieldFitsTheFontToMaxWidth(int length, int size)
        {
            var field = new GameObject("Name", typeof(RectTransform), typeof(Text)).AddComponent<NameTextField>();
            field.MinSize = 10;
            field.MaxSize = 40;
            field.MaxWidth = 200;
            field.text = new string('a', length);
            Assert.Equal(size, field.TextComponent.fontSize);
        }

        /// <summary>
        /// Without a sprite, the scaler leaves the scale at 1.
        /// </summary>
        [Theory]
        [InlineData(100, 100, 1.778f)]
        [InlineData(100, 400, 2.25f)]
        [InlineData(0, 0, 1f)]
        public void BackgroundScalerCoversTheScreen(int width, int height, float scale)
        {
            var image = new GameObject("Background", typeof(RectTransform)).AddComponent<Image>();
            if (width > 0) image.sprite = Sprite.Create(null, new Rect(0, 0, width, height), Vector2.one / 2);
            image.gameObject.AddComponent<BackgroundScaler>();
            Assert.Equal(scale, image.transform.localScale.y, 3);
        }

        [Fact]
        public void FpsOnScreenDrawsTheSmoothedFrameTimeAndFpsDebugHidesItself()
        {
            new GameObject("Fps").AddComponent<FPSOnScreen>();
            var debug = new GameObject("FpsDebug").AddComponent<FPSDebug>();
            Engine.Run(3);
            // With the engine's frame time of about 16.7 ms, the single label reads 60 fps, and
            // FPSDebug has deactivated its object.
            Assert.Equal("16.7 ms (60 fps)", GUI.Labels.Single());
            Assert.False(debug.gameObject.activeSelf);
        }

        [Fact]
        public void AutoStaticBlurShowsTheBlurredScreenAtItsGroupsAlpha()
        {
            // A 16×16 black screen with one white pixel at (8, 8) becomes the active render
            // texture for the blur to capture.
            Engine.SetScreen(16, 16);
            var screen = new Texture2D(16, 16);
            screen.SetPixel(8, 8, Color.white);
            screen.Apply();
            Graphics.Blit(screen, RenderTexture.active = new RenderTexture(16, 16, 0));
            var go = new GameObject("Blur", typeof(RectTransform), typeof(CanvasGroup));
            go.GetComponent<CanvasGroup>().alpha = 0.5f;
            go.AddComponent<AutoStaticBlur>();
            // Two steps are given so the blur can capture the screen and show it.
            Engine.Step();
            Engine.Step();
            var image = go.GetComponent<RawImage>();
            Assert.Equal(0.5f, image.color.a);
            RenderTexture.active = (RenderTexture)image.texture;
            screen.ReadPixels(new Rect(0, 0, 16, 16), 0, 0);
            // The white pixel is spread out: the centre drops to a small value and a pixel three
            // to the left gets some light.
            Assert.InRange(screen.GetPixel(8, 8).r, 0.001f, 0.2f);
            Assert.True(screen.GetPixel(5, 8).r > 0);
            // Each blur frees its copy of the screen.
            int Textures() => ((System.Collections.IList)typeof(Engine).GetField("objects", BindingFlags.NonPublic | BindingFlags.Static)
                .GetValue(null)).OfType<Texture2D>().Count();
            // Textures counts the Texture2D objects in Engine's private list; two more blurs must
            // leave that count unchanged.
            var textures = Textures();
            go.GetComponent<AutoStaticBlur>().UseBlur();
            go.GetComponent<AutoStaticBlur>().UseBlur();
            Engine.Step();
            Engine.Step();
            Assert.Equal(textures, Textures());
        }
    }
}
