// Stand-in for DOTween (DG.Tweening): a small tween engine advanced on the stand-in engine's frame loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal object target;
        internal bool isIndependentUpdate;
        internal bool active = true;
        internal bool complete;
        internal float duration;
        internal float elapsed;

        // Moves the tween to `time` seconds from its start; reaching its duration completes it once.
        internal abstract void Goto(float time);

        internal void Finish()
        {
            if (complete)
                return;
            complete = true;
            onComplete?.Invoke();
        }
    }

    public abstract class Tweener : Tween
    {
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        internal float lastInsert;

        internal void Insert(float at, Tween t)
        {
            DOTween.tweens.Remove(t);
            items.Add(new KeyValuePair<float, Tween>(at, t));
            lastInsert = at;
            duration = Math.Max(duration, at + t.duration);
        }

        internal override void Goto(float time)
        {
            foreach (KeyValuePair<float, Tween> item in items)
            {
                if (!active)
                    return;
                if (item.Value.active && !item.Value.complete && time >= item.Key)
                    item.Value.Goto(Math.Min(time - item.Key, item.Value.duration));
            }
            if (active && time >= duration)
                Finish();
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Engine.Updated += Update;
            Engine.Resetting += () => KillAll();
        }

        static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active)
                    continue;
                t.elapsed += t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
                try
                {
                    t.Goto(t.elapsed);
                }
                catch (Exception e)
                {
                    // Like DOTween's safe mode: a failing tween is killed, the others go on.
                    t.Kill();
                    Engine.Errors.Add(e);
                    Debug.LogException(e);
                }
                if (t.complete)
                    t.Kill();
            }
        }

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        internal static TweenerCore<T1, T2, TOpt> Make<T1, T2, TOpt>(object target, DOGetter<T1> getter, DOSetter<T1> setter,
            T2 endValue, float duration, Func<T1, T2, float, T1> lerp) where TOpt : struct
        {
            return Add(new TweenerCore<T1, T2, TOpt>(getter, setter, endValue, lerp) { target = target, duration = duration });
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static int KillAll(bool complete = false)
        {
            Tween[] all = tweens.ToArray();
            foreach (Tween t in all)
                t.Kill(complete);
            return all.Length;
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make<float, float, FloatOptions>(null, getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p);
        }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            return DOTween.To(() => value, x =>
            {
                value = x;
                onVirtualUpdate(value);
            }, to, duration);
        }

        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return DOTween.Sequence().AppendInterval(delay).OnComplete(callback).SetUpdate(ignoreTimeScale);
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active)
                return;
            if (complete && !t.complete)
                t.Goto(t.duration);
            t.active = false;
            DOTween.tweens.Remove(t);
        }

        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Insert(s.duration, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Insert(s.lastInsert, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.lastInsert = s.duration;
            s.duration += interval;
            return s;
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make<Vector3, Vector3, VectorOptions>(target, () => target.position, x => target.position = x,
                endValue, duration, Vector3.Lerp);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make<Vector3, Vector3, VectorOptions>(target, () => target.localPosition, x => target.localPosition = x,
                endValue, duration, Vector3.Lerp);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return DOTween.Make<Vector3, Vector3, VectorOptions>(target, () => target.localScale, x => target.localScale = x,
                new Vector3(endValue, endValue, endValue), duration, Vector3.Lerp);
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue,
            float duration)
        {
            return DOTween.Make<Quaternion, Vector3, QuaternionOptions>(target, () => target.localRotation,
                x => target.localRotation = x, endValue, duration, (a, b, p) => Quaternion.Slerp(a, Quaternion.Euler(b), p));
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public T1 startValue;
        public T2 endValue;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        readonly Func<T1, T2, float, T1> lerp;
        bool started;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, Func<T1, T2, float, T1> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.lerp = lerp;
        }

        /// <summary>
        /// This stub eases every tweener with OutQuad and has no per-tween ease; DOTween uses
        /// OutQuad only as the default that SetEase can change.
        /// </summary>
        internal override void Goto(float time)
        {
            // The Unity null rule: a tween whose target was destroyed stops.
            if (target is UnityEngine.Object o && o == null)
            {
                this.Kill();
                return;
            }
            if (!started)
            {
                startValue = getter();
                started = true;
            }
            float p = duration > 0 ? Math.Clamp(time / duration, 0f, 1f) : 1f;
            // DOTween's default ease for tweeners, OutQuad.
            setter(lerp(startValue, endValue, p * (2f - p)));
            if (p >= 1f)
                Finish();
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
    }

    public struct VectorOptions
    {
    }

    public struct QuaternionOptions
    {
    }

    public struct ColorOptions
    {
    }
}
