// A small stand-in for DOTween (Demigiant's tween library): only what the game calls, written
// for plain .NET. Tweens run on the engine's frames, in game time, driven by a hidden runner.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public delegate void TweenCallback();

    /// <summary>Unset behaves like DOTween's default ease, OutQuad. Sequences default to Linear.</summary>
    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>Fast: the short way round. FastBeyond360: the whole angle given.</summary>
    public enum RotateMode { Fast, FastBeyond360 }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenRunner runner;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float from = 0;
            return Create(null, duration, () => from = getter(), k => setter(Tween.Lerp(from, endValue, k)));
        }

        public static Sequence Sequence() => Register(new Sequence());

        /// <summary>Stand-in only: the playing tweens that will end by themselves (no infinite loops).</summary>
        public static int TotalFiniteTweens()
        {
            Prune();
            return tweens.FindAll(t => t.loops >= 0).Count;
        }

        /// <summary>Stops target's tweens and the Sequences holding one; complete ends finite ones first.</summary>
        public static int Kill(object target, bool complete = false)
        {
            List<Tween> hits = tweens.FindAll(t => target != null && t.Holds(target));
            foreach (Tween t in hits)
            {
                Remove(t);
            }
            if (complete)
            {
                foreach (Tween t in hits)
                {
                    if (t.loops >= 0 && !t.TargetDead())
                    {
                        t.Finish();
                    }
                }
            }
            return hits.Count;
        }

        internal static Tweener Create(object target, float duration, Action begin, Action<float> apply)
        {
            Tweener t = new Tweener(begin, apply);
            t.target = target;
            t.duration = Math.Max(0f, duration);
            return Register(t);
        }

        private static T Register<T>(T t) where T : Tween
        {
            if (runner == null)
            {
                runner = new GameObject("[DOTween]").AddComponent<DOTweenRunner>();
            }
            tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
            t.killed = true;
        }

        private static void Prune()
        {
            foreach (Tween t in tweens.FindAll(t => t.TargetDead()))
            {
                Remove(t);
            }
        }

        internal static void Tick(float deltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                // A callback earlier in this tick may have killed it.
                if (t.killed)
                {
                    continue;
                }
                if (t.TargetDead())
                {
                    Remove(t);
                    continue;
                }
                t.elapsed += deltaTime;
                if (t.GoTo(t.elapsed))
                {
                    Remove(t);
                }
            }
        }

        internal static void Clear(DOTweenRunner destroyed)
        {
            if (destroyed != runner && runner != null)
            {
                return;
            }
            foreach (Tween t in tweens.ToArray())
            {
                Remove(t);
            }
        }
    }

    /// <summary>The hidden object whose Update advances all tweens.</summary>
    internal class DOTweenRunner : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Tick(Time.deltaTime);
        }

        private void OnDestroy()
        {
            DOTween.Clear(this);
        }
    }
}
