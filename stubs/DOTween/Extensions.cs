// A small stand-in for DOTween: the settings calls on tweens and the shortcut tweens on Unity
// objects (Transform, SpriteRenderer, Material, UI Text).
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = System.Math.Max(0f, delay);
            return t;
        }

        /// <summary>loops -1: for ever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops < 0 ? -1 : System.Math.Max(1, loops);
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>Tweens play from their creation: this is only there for the callers.</summary>
        public static T Play<T>(this T t) where T : Tween => t;

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(s.duration, t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.Add(atPosition, t);
            return s;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => ToVector(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
            => ToVector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        /// <summary>Turns the world rotation to the euler angles endValue.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration,
            RotateMode mode = RotateMode.Fast)
            => ToAngles(target, () => target.rotation, q => target.rotation = q, endValue, duration, mode);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration,
            RotateMode mode = RotateMode.Fast)
            => ToAngles(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, mode);

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            Color from = default(Color);
            return DOTween.Create(target, duration, () => from = target.color, k => target.color = new Color(
                Tween.Lerp(from.r, endValue.r, k), Tween.Lerp(from.g, endValue.g, k),
                Tween.Lerp(from.b, endValue.b, k), Tween.Lerp(from.a, endValue.a, k)));
        }

        /// <summary>Tweens the alpha only: the other channels keep whatever they are meanwhile.</summary>
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => ToAlpha(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOFade(this Text target, float endValue, float duration)
            => ToAlpha(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            float from = 0;
            return DOTween.Create(target, duration, () => from = target.GetFloat(property),
                k => target.SetFloat(property, Tween.Lerp(from, endValue, k)));
        }

        /// <summary>Stops the target's tweens (and Sequences holding one); complete ends them first.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static int DOKill(this Material target, bool complete = false) => DOTween.Kill(target, complete);

        private static Tweener ToVector(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter,
            Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Create(target, duration, () => from = getter(), k => setter(Lerp(from, endValue, k)));
        }

        private static Tweener ToAlpha(object target, DOGetter<Color> getter, DOSetter<Color> setter,
            float endValue, float duration)
        {
            float from = 0;
            return DOTween.Create(target, duration, () => from = getter().a, k =>
            {
                Color c = getter();
                c.a = Tween.Lerp(from, endValue, k);
                setter(c);
            });
        }

        /// <summary>Fast turns each angle the short way round; FastBeyond360 turns z by the whole angle.</summary>
        private static Tweener ToAngles(object target, DOGetter<Quaternion> getter, DOSetter<Quaternion> setter,
            Vector3 endValue, float duration, RotateMode mode)
        {
            Vector3 from = Vector3.zero, to = Vector3.zero;
            return DOTween.Create(target, duration, () =>
            {
                from = getter().eulerAngles;
                // In FastBeyond360 only z heads for the given angle, while x and y still take the
                // short way round; DOTween moves every axis to the given angles in that mode.
                to = new Vector3(from.x + Turn(from.x, endValue.x), from.y + Turn(from.y, endValue.y),
                    mode == RotateMode.Fast ? from.z + Turn(from.z, endValue.z) : endValue.z);
            }, k => setter(Quaternion.Euler(k == 1f ? endValue : Lerp(from, to, k))));
        }

        private static float Turn(float from, float to)
        {
            float d = (to - from) % 360f;
            return d > 180f ? d - 360f : d <= -180f ? d + 360f : d;
        }

        private static Vector3 Lerp(Vector3 a, Vector3 b, float k)
            => new Vector3(Tween.Lerp(a.x, b.x, k), Tween.Lerp(a.y, b.y, k), Tween.Lerp(a.z, b.z, k));
    }
}
