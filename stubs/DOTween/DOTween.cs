// Stand-in for DOTween (DG.Tweening): tweens run on the frame clock, set their target value as they
// go and at their end, then call OnComplete.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only three eases exist here, while DOTween itself offers many more, such as Linear.
    /// </summary>
    public enum Ease
    {
        InBack,
        InOutQuint,
        OutQuad
    }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float duration;
        internal float elapsed;
        internal Ease ease = Ease.OutQuad;
        internal bool started;
        internal TweenCallback onComplete;
        internal bool independentUpdate;

        public bool active { get; internal set; } = true;

        internal abstract void Apply(float progress);

        internal virtual void Begin()
        {
        }

        // Moves the tween on; false once it has ended.
        internal bool Advance(float dt)
        {
            if (!active)
            {
                return false;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            elapsed += dt;
            if (elapsed >= duration)
            {
                Complete();
                return false;
            }
            Apply(Evaluate(ease, elapsed / duration));
            return true;
        }

        public void Complete()
        {
            if (!active)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            elapsed = duration;
            Apply(1f);
            onComplete?.Invoke();
            Kill();
        }

        public void Kill(bool complete = false)
        {
            if (!active)
            {
                return;
            }
            if (complete)
            {
                Complete();
                return;
            }
            active = false;
            DOTween.s_tweens.Remove(this);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InBack:
                    return t * t * (2.70158f * t - 1.70158f);
                case Ease.InOutQuint:
                    return t < 0.5f ? 16f * t * t * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 5f) / 2f;
                default:
                    return 1f - (1f - t) * (1f - t);
            }
        }
    }

    public class Tweener : Tween
    {
        private readonly Action<object> _setter;
        internal Func<object> startGetter;
        internal Func<object, object, float, object> lerp;
        internal object startValue;
        internal object endValue;

        internal Tweener(Func<object> getter, Action<object> setter, object endValue, float duration, Func<object, object, float, object> lerp)
        {
            startGetter = getter;
            _setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Begin()
        {
            if (startValue == null)
            {
                startValue = startGetter();
            }
        }

        internal override void Apply(float progress)
        {
            _setter(lerp(startValue, endValue, progress));
        }

        internal void SetFrom(object from, bool setImmediately)
        {
            endValue = startGetter();
            startValue = from;
            if (setImmediately)
            {
                _setter(from);
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> s_tweens = new List<Tween>();

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Add(new Tweener(() => getter(), v => setter((float)v), endValue, duration,
                (a, b, t) => (float)a + ((float)b - (float)a) * t));
        }

        internal static Tweener Add(Tweener tweener)
        {
            s_tweens.Add(tweener);
            return tweener;
        }

        public static int KillAll(bool complete = false)
        {
            List<Tween> all = s_tweens.ToList();
            foreach (Tween tween in all)
            {
                tween.Kill(complete);
            }
            s_tweens.Clear();
            return all.Count;
        }

        // Runs once a frame, after the Update calls.
        internal static void Step()
        {
            foreach (Tween tween in s_tweens.ToList())
            {
                tween.Advance(tween.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }
    }

    public static class ShortcutExtensions
    {
        internal static object LerpColor(object a, object b, float t)
        {
            Color from = (Color)a;
            Color to = (Color)b;
            return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        }

        internal static object LerpVector2(object a, object b, float t)
        {
            Vector2 from = (Vector2)a;
            Vector2 to = (Vector2)b;
            return from + (to - from) * t;
        }

        public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
        {
            return DOTween.Add(new Tweener(() => target.GetColor(property), v => target.SetColor(property, (Color)v), endValue, duration, LerpColor));
        }

        /// <summary>
        /// snapping is ignored here. In DOTween, true rounds the tweened position to whole numbers,
        /// which this tween never does.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(new Tweener(() => target.anchoredPosition, v => target.anchoredPosition = (Vector2)v, endValue, duration, LerpVector2));
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener(() => target.alpha, v => target.alpha = (float)v, endValue, duration,
                (a, b, t) => (float)a + ((float)b - (float)a) * t));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T SetUpdate<T>(this T tween, bool isIndependentUpdate) where T : Tween
        {
            tween.independentUpdate = isIndependentUpdate;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        public static Tweener From(this Tweener tween, Color fromValue, bool setImmediately = true)
        {
            tween.SetFrom(fromValue, setImmediately);
            return tween;
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    internal static class OptionsPlaceholder
    {
    }
}
