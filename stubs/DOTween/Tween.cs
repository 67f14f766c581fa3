// A small stand-in for DOTween: the tween types (Tween, Tweener, Sequence) and the ease curves.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// A timeline: a delay, then `loops` runs of `duration` seconds (-1: for ever). The start value
    /// is read when the delay is over; the end writes exactly the end value and calls OnComplete.
    /// </summary>
    public abstract class Tween
    {
        internal object target;
        internal float delay, duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal TweenCallback onComplete;
        internal bool started, done, killed;

        internal abstract void Begin();
        /// <summary>Shows loop `loop` at fraction f (0..1, before easing).</summary>
        internal abstract void Evaluate(int loop, float f);

        internal virtual bool Holds(object t) => ReferenceEquals(target, t);

        internal virtual bool TargetDead() => target is UnityEngine.Object o && o == null;

        internal float Length => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        /// <summary>Moves to `time` seconds on its own timeline (delay included); true once it has ended.</summary>
        internal bool GoTo(float time)
        {
            if (done)
            {
                return true;
            }
            if (time < delay)
            {
                return false;
            }
            float t = time - delay;
            if (loops >= 0 && t >= duration * loops)
            {
                Finish();
                return true;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            if (duration <= 0f)
            {
                Evaluate(0, 1f);
                return false;
            }
            int loop = (int)(t / duration);
            Evaluate(loop, Math.Min(1f, (t - loop * duration) / duration));
            return false;
        }

        /// <summary>Jumps to the end of the last loop and calls OnComplete (once).</summary>
        internal virtual void Finish()
        {
            if (!started)
            {
                started = true;
                Begin();
            }
            Evaluate(Math.Max(loops, 1) - 1, 1f);
            if (!done)
            {
                done = true;
                onComplete?.Invoke();
            }
        }

        /// <summary>Back to the start value (a looping Sequence restarting its children).</summary>
        internal virtual void Rewind()
        {
            if (started)
            {
                Evaluate(0, 0f);
            }
            done = false;
        }

        internal float Eased(float f) => Easing.Evaluate(ease, f);

        internal static float Lerp(float a, float b, float k)
        {
            // Exact at k = 0 and k = 1; not clamped (OutBack overshoots, Incremental goes on).
            return a * (1f - k) + b * k;
        }
    }

    /// <summary>Tweens one value of one target from its value at start to an end value.</summary>
    public sealed class Tweener : Tween
    {
        private readonly Action begin;
        private readonly Action<float> apply;

        internal Tweener(Action begin, Action<float> apply)
        {
            this.begin = begin;
            this.apply = apply;
        }

        internal override void Begin() => begin();

        /// <summary>Hands apply the eased progress: 0 the start, 1 the end (n + 1 in Incremental loop n).</summary>
        internal override void Evaluate(int loop, float f)
        {
            switch (loopType)
            {
                case LoopType.Yoyo:
                    apply(Eased(loop % 2 == 1 ? 1f - f : f));
                    break;
                case LoopType.Incremental:
                    apply(loop + Eased(f));
                    break;
                default:
                    apply(Eased(f));
                    break;
            }
        }
    }

    /// <summary>
    /// Drives its tweens on one timeline (they no longer run on their own). Its loops always
    /// restart: the children are rewound in reverse order to the start values they read.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private readonly List<Tween> items = new List<Tween>();
        private readonly List<float> times = new List<float>();
        private int lastLoop = -1;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal void Add(float at, Tween t)
        {
            if (t == null || t == this)
            {
                return;
            }
            DOTween.Remove(t);
            t.killed = false;
            // A nested tween can't loop for ever.
            t.loops = t.loops < 0 ? 1 : t.loops;
            items.Add(t);
            times.Add(at);
            duration = Math.Max(duration, at + t.Length);
        }

        internal override bool Holds(object t) => items.Exists(i => i.Holds(t));

        internal override bool TargetDead() => items.Exists(i => i.TargetDead());

        internal override void Begin() { }

        internal override void Evaluate(int loop, float f)
        {
            EnterLoop(loop);
            float position = Eased(f) * duration;
            for (int i = 0; i < items.Count; i++)
            {
                items[i].GoTo(position - times[i]);
            }
        }

        internal override void Finish()
        {
            started = true;
            EnterLoop(Math.Max(loops, 1) - 1);
            foreach (Tween t in items)
            {
                t.Finish();
            }
            if (!done)
            {
                done = true;
                onComplete?.Invoke();
            }
        }

        internal override void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                items[i].Rewind();
            }
            lastLoop = -1;
            done = false;
        }

        private void EnterLoop(int loop)
        {
            if (lastLoop >= 0 && loop != lastLoop)
            {
                foreach (Tween t in items)
                {
                    t.Finish();
                }
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    items[i].Rewind();
                }
            }
            lastLoop = loop;
        }
    }

    internal static class Easing
    {
        private const float Overshoot = 1.70158f;
        private const int Flashes = 2;

        /// <summary>Maps 0..1 to eased progress (exactly 0 and 1 at the ends).</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f || t >= 1f)
            {
                return t <= 0f ? 0f : 1f;
            }
            switch (ease)
            {
                case Ease.Unset:
                    return Out(t, 1);
                case Ease.Linear:
                    return t;
                case Ease.Flash:
                    return t * Wave(t);
                case Ease.InFlash:
                case Ease.OutFlash:
                case Ease.InOutFlash:
                    return Shape(t, (int)ease - (int)Ease.InFlash, 10);
            }
            // From InSine on, the eases come in threes (In, Out, InOut) of one family.
            int index = (int)ease - (int)Ease.InSine;
            return Shape(t, index % 3, index / 3);
        }

        private static float Shape(float t, int kind, int family)
        {
            if (kind == 0)
            {
                return In(t, family);
            }
            if (kind == 1)
            {
                return Out(t, family);
            }
            return t < 0.5f ? In(2f * t, family) / 2f : 1f - In(2f - 2f * t, family) / 2f;
        }

        private static float Out(float t, int family) => 1f - In(1f - t, family);

        private static float In(float t, int family)
        {
            double x = t;
            switch (family)
            {
                case 0: return (float)(1 - Math.Cos(x * Math.PI / 2));
                case 1: case 2: case 3: case 4: return (float)Math.Pow(x, family + 1);
                case 5: return (float)Math.Pow(2, 10 * (x - 1));
                case 6: return (float)(1 - Math.Sqrt(Math.Max(0, 1 - x * x)));
                case 7: return (float)(-Math.Pow(2, 10 * (x - 1)) * Math.Sin((x - 1.075) * 2 * Math.PI / 0.3));
                case 8: return (float)(x * x * ((Overshoot + 1) * x - Overshoot));
                case 9: return 1f - OutBounce(1f - t);
                default: return t * t * Wave(t);
            }
        }

        private static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }

        /// <summary>Flash eases: the value blinks back to its start a few times on its way (1 at t = 1).</summary>
        private static float Wave(float t) => (float)Math.Abs(Math.Cos(Math.PI * Flashes * t));
    }
}
