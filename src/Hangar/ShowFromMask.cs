/*
 * Show fades the mask in and calls onDone once it is fully opaque; Hide fades it out and
 * deactivates it. The mask is built on first use and kept across scene loads. Each call kills any
 * running fade first, so the latest call wins and a Show cut short never calls its onDone.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Hangar
{
    // A full-screen black mask over everything, faded on unscaled time (loading freezes time).
    public static class ShowFromMask
    {
        private const float FadeTime = 0.3f;

        private static CanvasGroup mask;
        private static Tween tween;

        private static CanvasGroup Mask
        {
            get
            {
                if (mask == null)
                {
                    var root = new GameObject("ShowFromMask", typeof(RectTransform));
                    root.AddComponent<Canvas>();
                    mask = root.AddComponent<CanvasGroup>();
                    // Starts transparent, so the first Show fades in from zero.
                    mask.alpha = 0;

                    var image = new GameObject("Mask", typeof(RectTransform)).AddComponent<Image>();
                    image.transform.SetParent(root.transform, false);
                    image.color = new Color(0, 0, 0, 1);
                    // Stretching the anchors to the corners with zero size delta makes the image
                    // fill the canvas.
                    image.rectTransform.anchorMin = Vector2.zero;
                    image.rectTransform.anchorMax = Vector2.one;
                    image.rectTransform.sizeDelta = Vector2.zero;

                    Object.DontDestroyOnLoad(root);
                }

                return mask;
            }
        }

        public static void Show(Action onDone)
        {
            var group = Mask;
            tween?.Kill();
            group.gameObject.SetActive(true);
            // The fade starts from the current alpha, so a Show after a half-done Hide resumes
            // from there rather than jumping.
            tween = group.DOFade(1, FadeTime).SetUpdate(true).OnComplete(() =>
            {
                tween = null;
                onDone?.Invoke();
            });
        }

        public static void Hide()
        {
            var group = Mask;
            tween?.Kill();
            tween = group.DOFade(0, FadeTime).SetUpdate(true).OnComplete(() =>
            {
                tween = null;
                group.gameObject.SetActive(false);
            });
        }
    }
}
