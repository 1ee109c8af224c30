// Stand-in for DOTween (DG.Tweening): tweens that interpolate each frame over game time, with the eases the game uses.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core {
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening {
    public delegate void TweenCallback();
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, OutQuad, OutQuint, OutExpo, InBack, OutBack }

    public abstract class Tween {
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal bool started, playing = true;
        internal Action begin;
        internal Action<float> apply;
        public TweenCallback onComplete, onKill, onUpdate;
        public bool active { get; private set; } = true;
        public bool IsActive() => active;

        /// <summary>Stops the tween; with complete, it first jumps to its end and calls OnComplete.</summary>
        public void Kill(bool complete = false) {
            if (!active) return;
            if (complete) { Begin(); apply(1); onComplete?.Invoke(); }
            active = false;
            DOTween.tweens.Remove(this);
            onKill?.Invoke();
        }

        void Begin() {
            if (started) return;
            started = true;
            begin?.Invoke();
        }

        internal void Step(float dt) {
            if (!active || !playing) return;
            if (delay > 0) {
                delay -= dt;
                if (delay > 0) return;
                dt = -delay;
            }
            Begin();
            elapsed += dt;
            var t = duration <= 0 ? 1 : Math.Min(elapsed / duration, 1);
            apply(Eases.Evaluate(ease, t));
            onUpdate?.Invoke();
            if (t < 1 || !active) return;
            onComplete?.Invoke();
            Kill();
        }
    }

    public class Tweener : Tween { }

    static class Eases {
        internal static float Evaluate(Ease ease, float t) {
            const float s = 1.70158f;
            switch (ease) {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1);
                case Ease.OutQuint: return 1 - (float)Math.Pow(1 - t, 5);
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: { var u = t - 1; return u * u * ((s + 1) * u + s) + 1; }
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public static class DOTween {
        internal static readonly List<Tween> tweens = new List<Tween>();
        internal static void Clear() => tweens.Clear();
        internal static void Update(float deltaTime) {
            foreach (var tween in tweens.ToList()) {
                try { tween.Step(deltaTime); } catch (Exception e) { Debug.LogException(e); tween.Kill(); }
            }
        }

        internal static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp) {
            var start = default(T);
            var tween = new Tweener { duration = duration };
            tween.begin = () => start = getter();
            tween.apply = t => setter(lerp(start, endValue, t));
            tweens.Add(tween);
            return tween;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Make(getter, setter, endValue, duration, Vector3.LerpUnclamped);
        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            Make(getter, setter, endValue, duration, Vector2.LerpUnclamped);
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Make(getter, setter, endValue, duration, Color.LerpUnclamped);
        /// <summary>Tweens only the alpha of a colour.</summary>
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration) =>
            Make(getter, setter, new Color(0, 0, 0, endValue), duration, (a, b, t) => { var c = getter(); c.a = a.a + (b.a - a.a) * t; return c; });
    }

    public static class TweenSettingsExtensions {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }
    }

    public static class ShortcutExtensions {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration);
        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(Vector3.one * endValue, duration);
        public static Tweener DOScaleX(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.localScale.x, v => target.localScale = new Vector3(v, target.localScale.y, target.localScale.z), endValue, duration);
        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.localScale.y, v => target.localScale = new Vector3(target.localScale.x, v, target.localScale.z), endValue, duration);
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.localPosition, v => target.localPosition = v, endValue, duration);
        /// <summary>Shakes the scale out by punch and back, vibrato swings that fade to the start scale.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) {
            var origin = Vector3.zero;
            // The elasticity argument is never read, so every swing goes as far past the start
            // scale as the punch itself. In DOTween an elasticity of 1 gives that, and lower
            // values shorten the swings past the start, down to none at 0.
            var tween = DOTween.Make(() => 0f, t => target.localScale = origin + punch * ((float)Math.Sin(t * Math.PI * (2 * vibrato + 1)) * (1 - t)), 1f, duration, (a, b, t) => t);
            tween.begin = () => origin = target.localScale;
            tween.ease = Ease.Linear;
            return tween;
        }
        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            DOTween.To(() => target.color, c => target.color = c, endValue, duration);
        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration);
        public static Tweener DOMinSize(this LayoutElement target, Vector2 endValue, float duration) =>
            DOTween.To(() => new Vector2(target.minWidth, target.minHeight), v => { target.minWidth = v.x; target.minHeight = v.y; }, endValue, duration);
        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration) =>
            DOTween.To(() => target.horizontalNormalizedPosition, v => target.horizontalNormalizedPosition = v, endValue, duration);
    }
}
