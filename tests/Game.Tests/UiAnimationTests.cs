/*
 * Checks ElementAnimator's move, scale, alpha and instant modes and BasePopup's fade, on UI
 * objects under a 1080×1920 canvas. Animator builds a 400×300 window whose four callbacks append
 * to calls, so each test can assert the order of start, end and user callbacks. HideTime is set to
 * 0.25 s, while the tests allow about 0.55 s for a show.
 */
using System.Collections.Generic;
using Default;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Side = ElementAnimator.HideSideType;

namespace Game.Tests
{
    public class UiAnimationTests : EngineTest
    {
        readonly List<string> calls = new List<string>();
        readonly GameObject canvas;

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own canvas and empty
        /// calls list.
        /// </summary>
        public UiAnimationTests()
        {
            canvas = new GameObject("Canvas", typeof(RectTransform), typeof(CanvasScaler));
            canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
        }

        // As GameOver shows its window: Init, InstantHide, OnShow, Show; then hidden again with a callback.
        [Fact]
        public void ElementAnimatorMovesInFromTheTopAndOutToTheBottom()
        {
            var window = Animator(Side.MoveTop, Side.MoveBottom);
            var rect = window.GetComponent<RectTransform>();
            window.Init(false);
            window.InstantHide();
            Assert.False(window.gameObject.activeSelf);
            // The hidden spot is 2220 above, which is the canvas height 1920 plus the window
            // height 300.
            Assert.Equal(new Vector2(0, 2220), rect.anchoredPosition);
            window.Show();
            Engine.Run(0.1f);
            Assert.InRange(rect.anchoredPosition.y, 1, 2219);
            Engine.Run(0.45f);
            Assert.Equal(Vector2.zero, rect.anchoredPosition);
            // With Init(false) the user callback comes before OnHide. The window returns to the
            // top spot after it ends below.
            window.Hide(() => calls.Add("callback"));
            Engine.Run(0.2f);
            Assert.InRange(rect.anchoredPosition.y, -299, -1);
            Engine.Run(0.1f);
            Assert.False(window.gameObject.activeSelf);
            Assert.Equal(new Vector2(0, 2220), rect.anchoredPosition);
            Assert.Equal("startShow show startHide callback hide", string.Join(" ", calls));
        }

        [Theory]
        [InlineData(Side.Scale, false)]
        [InlineData(Side.Alpha, true)]
        [InlineData(Side.None, true)]
        public void ElementAnimatorShowsAndHidesByScaleAlphaOrInstantly(Side type, bool callbackAfter)
        {
            // Scale 0 and alpha 0 count as hidden, while None only switches the object off and on.
            var window = Animator(type, type);
            window.Init(callbackAfter);
            window.InstantHide();
            float Shown() => type == Side.Scale ? window.transform.localScale.x
                : type == Side.Alpha ? window.GetComponent<CanvasGroup>().alpha : window.gameObject.activeSelf ? 1 : 0;
            Assert.Equal(0, Shown());
            window.Show();
            Engine.Run(0.55f);
            Assert.Equal(1, Shown());
            window.Hide(() => calls.Add("callback"));
            Engine.Run(0.3f);
            Assert.Equal(0, Shown());
            Assert.False(window.gameObject.activeSelf);
            // The first three entries are startShow, show and startHide. Init's flag decides
            // whether the hide callback runs after OnHide (true) or before it (false).
            Assert.Equal(callbackAfter ? "hide callback" : "callback hide", string.Join(" ", calls.GetRange(3, 2)));
            window.InstantShow();
            Assert.Equal((true, 1f), (window.gameObject.activeSelf, Shown()));
        }

        [Fact]
        public void ElementAnimatorWrapsACanvasAndShowsFromWhereItHid()
        {
            canvas.AddComponent<Canvas>();
            var content = new GameObject("Content");
            content.transform.SetParent(canvas.transform, false);
            // An animator on the canvas itself puts the canvas's children under a new first child
            // named MovingObject, and that child is what moves.
            var window = canvas.AddComponent<ElementAnimator>();
            window.ShowType = Side.MoveLeft;
            window.HideType = Side.MoveRight;
            window.ShowFromHide = true;
            window.Init(false);
            var moving = canvas.transform.GetChild(0);
            Assert.Equal("MovingObject", moving.name);
            Assert.Equal(moving, content.transform.parent);
            var rect = (RectTransform)moving;
            window.InstantHide();
            // Hidden one canvas width to the left, which is the show side.
            Assert.Equal(-1080, rect.anchoredPosition.x);
            window.Show();
            Engine.Run(0.55f);
            Assert.Equal(0, rect.anchoredPosition.x);
            window.Hide();
            Engine.Run(0.55f);
            // With ShowFromHide the next show starts from 2160, where the hide to the right left
            // it, so x is still positive mid-show. After that show, hiding leaves it at -1080.
            Assert.Equal(2160, rect.anchoredPosition.x);
            window.Show();
            Engine.Run(0.1f);
            Assert.True(rect.anchoredPosition.x > 0);
            Engine.Run(0.45f);
            window.Hide();
            Engine.Run(0.55f);
            Assert.Equal(-1080, rect.anchoredPosition.x);
        }

        // Hidden while it still moves in: the fade-out ends it hidden, and the move's end shows nothing.
        [Fact]
        public void ElementAnimatorHiddenWhileShowingByAnotherTypeStaysHidden()
        {
            var window = Animator(Side.MoveTop, Side.Alpha);
            window.Init(false);
            window.InstantHide();
            window.Show();
            Engine.Run(0.4f);
            window.Hide();
            Engine.Run(0.5f);
            Assert.False(window.gameObject.activeSelf);
            // No "show" entry appears, because the move-in never reports its end once hiding
            // began.
            Assert.Equal("startShow startHide hide", string.Join(" ", calls));
        }

        ElementAnimator Animator(Side show, Side hide)
        {
            var go = new GameObject("Window", typeof(RectTransform));
            go.transform.SetParent(canvas.transform, false);
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 300);
            var animator = go.AddComponent<ElementAnimator>();
            animator.ShowType = show;
            animator.HideType = hide;
            animator.HideTime = 0.25f;
            animator.OnStartShow = () => calls.Add("startShow");
            animator.OnShow = () => calls.Add("show");
            animator.OnStartHide = () => calls.Add("startHide");
            animator.OnHide = () => calls.Add("hide");
            return animator;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BasePopupFadesItsWindowWithTheAnimatorsClips(bool callbackAfter)
        {
            var go = new GameObject("Popup");
            var window = new GameObject("Window");
            window.transform.SetParent(go.transform);
            var animator = window.AddComponent<UnityEngine.Animator>();
            // The Animator's PopupShow and PopupHide states are set to 0.5 s and 0.6 s, and the
            // popup is expected to fade over those lengths.
            animator.SetStateLength("PopupShow", 0.5f);
            animator.SetStateLength("PopupHide", 0.6f);
            var popup = go.AddComponent<BasePopup>();
            Scenes.Set(popup, "mainWindow", window);
            Scenes.Set(popup, "mainShowAnimator", animator);
            popup.OnShow = () => calls.Add("show");
            popup.OnHide = () => calls.Add("hide");
            popup.Init(callbackAfter);
            // The CanvasGroup used for the fade exists only after Init.
            var group = window.GetComponent<CanvasGroup>();
            Assert.False(go.activeSelf);
            // Init leaves the popup inactive and sets the animator to unscaled time, so the popup
            // still plays while timeScale is 0.
            Assert.Equal(AnimatorUpdateMode.UnscaledTime, animator.updateMode);
            popup.Show();
            Engine.Run(0.2f);
            Assert.InRange(group.alpha, 0.3f, 0.7f);
            Engine.Run(0.25f);
            Assert.Equal(1, group.alpha);
            // Alpha reaches 1 by 0.45 s, but OnShow waits longer and has fired by 0.95 s.
            Assert.Empty(calls);
            Engine.Run(0.5f);
            Assert.Equal("show", string.Join(" ", calls));
            popup.Hide(() => calls.Add("callback"));
            Engine.Run(0.3f);
            Assert.InRange(group.alpha, 0.3f, 0.7f);
            Engine.Run(0.35f);
            Assert.False(go.activeSelf);
            Assert.Equal(callbackAfter ? "show hide callback" : "show callback hide", string.Join(" ", calls));
        }
    }
}
