// Stand-in for DOTween's UI module (DG.Tweening.DOTweenModuleUI): tween shortcuts for the stand-in UI types.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Make<float, float, FloatOptions>(target, () => target.alpha, x => target.alpha = x,
                endValue, duration, (a, b, p) => a + (b - a) * p);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Text target, float endValue, float duration)
        {
            // Only the alpha is tweened; the colour channels stay what they are at each step.
            return DOTween.Make<Color, Color, ColorOptions>(target, () => target.color, x => target.color = x,
                new Color(0f, 0f, 0f, endValue), duration, (a, b, p) =>
                {
                    Color c = target.color;
                    c.a = a.a + (b.a - a.a) * p;
                    return c;
                });
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration)
        {
            return DOTween.Make<Color, Color, ColorOptions>(target, () => target.color, x => target.color = x,
                endValue, duration, Color.Lerp);
        }

        /// <summary>
        /// Unlike DOTween's DOValue, this stub takes no snapping argument, so the slider value is
        /// never rounded to whole numbers during the tween.
        /// </summary>
        public static TweenerCore<float, float, FloatOptions> DOValue(this Slider target, float endValue, float duration)
        {
            return DOTween.Make<float, float, FloatOptions>(target, () => target.value, x => target.value = x,
                endValue, duration, (a, b, p) => a + (b - a) * p);
        }
    }
}
