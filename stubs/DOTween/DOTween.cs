// Stand-in for DOTween (DG.Tweening): the tweens the game starts (Image.DOFillAmount,
// Transform.DOPunchPosition), SetEase and DOKill. Tweens run on the host's frames: a hidden runner object
// ("[DOTween]", kept across scene loads) advances them in its Update by Time.deltaTime. A tween takes
// its start value on its first update, ends exactly at its end value and is then dropped; a tween
// whose target was destroyed is dropped. Engine.Reset drops them all.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash,
        INTERNAL_Zero, INTERNAL_Custom,
    }

    public abstract class Tween
    {
        internal Object Target;
        internal float Duration, Elapsed;
        internal Ease EaseType = Ease.OutQuad;
        private bool _started;

        protected abstract void Startup();
        protected abstract void Apply(float t);

        /// <summary>One frame; false once the tween is over.</summary>
        internal bool Advance(float dt)
        {
            if (Target is null || !Target) return false;
            if (!_started)
            {
                _started = true;
                Startup();
            }
            Elapsed += dt;
            float t = Duration > 0f ? Elapsed / Duration : 1f;
            Apply(t >= 1f ? 1f : Evaluate(EaseType, t));
            return t < 1f;
        }

        /// <summary>Penner's curves; Flash eases and Unset fall back to linear and OutQuad.</summary>
        private static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Linear || ease >= Ease.Flash && ease <= Ease.InOutFlash) return t;
            if (ease < Ease.InSine || ease > Ease.InOutBounce) ease = Ease.OutQuad;
            int family = (ease - Ease.InSine) / 3, form = (ease - Ease.InSine) % 3;
            return form switch
            {
                0 => In(family, t),
                1 => 1f - In(family, 1f - t),
                _ => t < 0.5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f,
            };
        }

        private static float In(int family, float t) => family switch
        {
            0 => 1f - Mathf.Cos(t * Mathf.PI / 2f),
            <= 4 => Mathf.Pow(t, family + 1),
            5 => t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f)),
            6 => 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - t * t)),
            7 => t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f),
            8 => t * t * (2.70158f * t - 1.70158f),
            _ => 1f - BounceOut(1f - t),
        };

        private static float BounceOut(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
            if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
            return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
        }
    }

    /// <summary>A tween of one value between its value at startup and an end, through setter delegates.</summary>
    public class Tweener : Tween
    {
        private readonly Action _startup;
        private readonly Action<float> _apply;

        internal Tweener(Object target, float duration, Action startup, Action<float> apply)
        {
            Target = target;
            Duration = duration;
            _startup = startup;
            _apply = apply;
        }

        protected override void Startup() => _startup();
        protected override void Apply(float t) => _apply(t);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.EaseType = ease;
            return t;
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            endValue = Mathf.Clamp01(endValue);
            float from = 0f;
            return DOTween.Add(new Tweener(target, duration,
                () => from = target.fillAmount,
                t => target.fillAmount = Mathf.LerpUnclamped(from, endValue, t)));
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>Drops the tweens of this target where they are; the number dropped.</summary>
        public static int DOKill(this Component target) => DOTween.Kill(target);

        /// <summary>
        /// Shakes the local position along punch and back: about vibrato × duration swings (2 at least)
        /// that shrink to nothing, the backswings scaled by elasticity; it ends at the start position.
        /// </summary>
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10,
            float elasticity = 1f, bool snapping = false)
        {
            int swings = Mathf.Max(2, (int)(vibrato * duration));
            var start = Vector3.zero;
            return DOTween.Add(new Tweener(target, duration,
                () => start = target.localPosition,
                t =>
                {
                    float s = Mathf.Sin(Mathf.PI * swings * t);
                    if (s < 0f) s *= Mathf.Clamp01(elasticity);
                    var p = t >= 1f ? start : start + punch * (s * (1f - t));
                    if (snapping) p = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
                    target.localPosition = p;
                }));
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> Tweens = new List<Tween>();
        private static Runner _runner;

        static DOTween() => Stubs.Engine.OnReset += () =>
        {
            Tweens.Clear();
            _runner = null;
        };

        internal static T Add<T>(T tween) where T : Tween
        {
            if (!_runner)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<Runner>();
            }
            Tweens.Add(tween);
            return tween;
        }

        internal static int Kill(Object target) => Tweens.RemoveAll(t => t.Target == target);

        private sealed class Runner : MonoBehaviour
        {
            private void Update()
            {
                foreach (var tween in Tweens.ToArray())
                    if (!tween.Advance(Time.deltaTime)) Tweens.Remove(tween);
            }
        }
    }
}
