// Stand-in for DOTween (DG.Tweening): each DO* call interpolates its target over its duration
// on the engine's clock. SetDelay, SetEase (every easing is plain), SetLoops(-1) (never ends)
// and OnComplete (runs when the tween ends) are honoured; Kill and DOKill accept a null tween.
// As in DOTween's default safe mode, an error in a callback is logged as a warning.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset,
        Linear,
        OutQuad,
        OutBack,
        InBack,
        InOutBack,
        OutExpo
    }

    public delegate void TweenCallback();

    public class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal float elapsed;
        internal int loops = 1;
        internal bool killed;
        internal bool begun;
        internal Action begin;
        internal Action<float> apply;
        internal TweenCallback onComplete;
    }

    public class Tweener : Tween
    {
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        internal static Tweener To(object target, float duration, Action begin, Action<float> apply)
        {
            var t = new Tweener { target = target, duration = duration, begin = begin, apply = apply };
            tweens.Add(t);
            return t;
        }

        internal static void Clear()
        {
            tweens.Clear();
        }

        internal static bool HasTweensEndingWithin(float seconds)
        {
            return tweens.Any(t => !t.killed && t.loops >= 0 && t.delay + t.duration * t.loops - t.elapsed <= seconds);
        }

        internal static void Kill(object target)
        {
            foreach (var t in tweens.Where(t => t.target == target))
            {
                t.killed = true;
            }
        }

        internal static void Update(float dt)
        {
            foreach (var t in tweens.ToList())
            {
                if (t.killed)
                {
                    continue;
                }
                if (t.target is UnityEngine.Object o && o == null)
                {
                    t.killed = true;
                    continue;
                }
                t.elapsed += dt;
                if (t.elapsed < t.delay)
                {
                    continue;
                }
                if (!t.begun)
                {
                    t.begun = true;
                    t.begin();
                }
                float progress = t.duration <= 0 ? 1f : Math.Min(1f, (t.elapsed - t.delay) / t.duration);
                t.apply(progress);
                if (progress < 1f)
                {
                    continue;
                }
                if (t.loops < 0 || --t.loops > 0)
                {
                    t.elapsed = t.delay;
                    continue;
                }
                t.killed = true;
                if (t.onComplete != null)
                {
                    try
                    {
                        t.onComplete();
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogWarning("a tween callback's error, caught (safe mode): " + e.GetType().Name + ": " + e.Message);
                    }
                }
            }
            tweens.RemoveAll(t => t.killed);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween
        {
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// complete is ignored here: the tween stops where it is and OnComplete never runs, whereas
        /// DOTween's Kill(true) first jumps to the end and fires OnComplete.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null)
            {
                t.killed = true;
            }
        }
    }

    public static class ShortcutExtensions
    {
        private static Tweener Vector(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            Vector3 start = Vector3.zero;
            return DOTween.To(target, duration, () => start = get(), p => set(Vector3.Lerp(start, end, p)));
        }

        private static Tweener Float(object target, Func<float> get, Action<float> set, float end, float duration)
        {
            float start = 0;
            return DOTween.To(target, duration, () => start = get(), p => set(Mathf.Lerp(start, end, p)));
        }

        public static Tweener DOScale(this Transform t, Vector3 end, float duration)
        {
            return Vector(t, () => t.localScale, v => t.localScale = v, end, duration);
        }

        public static Tweener DOScale(this Transform t, float end, float duration)
        {
            return t.DOScale(Vector3.one * end, duration);
        }

        public static Tweener DOScaleX(this Transform t, float end, float duration)
        {
            return Float(t, () => t.localScale.x, x => t.localScale = new Vector3(x, t.localScale.y, t.localScale.z), end, duration);
        }

        public static Tweener DOMove(this Transform t, Vector3 end, float duration)
        {
            return Vector(t, () => t.position, v => t.position = v, end, duration);
        }

        /// <summary>
        /// Lerps Euler angles component by component, so 350° to 10° turns back through 340°, while
        /// DOTween's default rotate mode takes the short way.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 end, float duration)
        {
            return Vector(t, () => t.eulerAngles, v => t.eulerAngles = v, end, duration);
        }

        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato)
        {
            Vector3 start = Vector3.zero;
            return DOTween.To(t, duration, () => start = t.localScale,
                p => t.localScale = start + punch * (float)(Math.Sin(p * Math.PI * vibrato) * (1 - p)));
        }

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float duration)
        {
            return Vector(t, () => t.anchoredPosition, v => t.anchoredPosition = v, end, duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float end, float duration)
        {
            return Float(t, () => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(x, t.anchoredPosition.y), end, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform t, float end, float duration)
        {
            return Float(t, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y), end, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 end, float duration)
        {
            return Vector(t, () => t.sizeDelta, v => t.sizeDelta = v, end, duration);
        }

        public static Tweener DOFade(this Graphic g, float end, float duration)
        {
            return Float(g, () => g.color.a, a => g.color = new Color(g.color.r, g.color.g, g.color.b, a), end, duration);
        }

        public static Tweener DOFade(this CanvasGroup g, float end, float duration)
        {
            return Float(g, () => g.alpha, a => g.alpha = a, end, duration);
        }

        public static Tweener DOFade(this AudioSource s, float end, float duration)
        {
            return Float(s, () => s.volume, v => s.volume = v, end, duration);
        }

        /// <summary>
        /// Always returns 0 in this stub, while DOTween returns how many tweens it killed.
        /// </summary>
        public static int DOKill(this Component target)
        {
            DOTween.Kill(target);
            return 0;
        }
    }
}
