using System.Collections.Generic;

namespace TapFramework.Utils.AnimationSequencer
{
    /// <summary>
    /// The playing state of one step, kept apart from the sequence so a sequence may play more
    /// than once. Start and Advance return true once the step has ended.
    /// </summary>
    internal abstract class StepRunner
    {
        // Guards against float sums such as 15 × (1/60) falling just short of 0.25.
        private const float Epsilon = 1e-4f;

        public abstract bool Start();
        public abstract bool Advance(float deltaTime);

        public static StepRunner Create(object step, object inheritedTarget)
        {
            var sequence = step as AnimationSequence;
            if (sequence != null)
            {
                return new SequenceRunner(sequence, sequence.Target ?? inheritedTarget);
            }
            return new AnimationRunner((IAnimationStep)step, inheritedTarget);
        }

        private class AnimationRunner : StepRunner
        {
            private readonly IAnimationStep animation;
            private readonly object target;
            private float remaining;

            public AnimationRunner(IAnimationStep animation, object target)
            {
                this.animation = animation;
                this.target = target;
            }

            public override bool Start()
            {
                remaining = animation.Execute(target);
                return remaining <= Epsilon;
            }

            public override bool Advance(float deltaTime)
            {
                remaining -= deltaTime;
                return remaining <= Epsilon;
            }
        }

        internal class SequenceRunner : StepRunner
        {
            private readonly AnimationSequence sequence;
            private readonly object target;
            private readonly List<StepRunner> running = new List<StepRunner>();
            private int next;

            public SequenceRunner(AnimationSequence sequence, object target)
            {
                this.sequence = sequence;
                this.target = target;
            }

            public override bool Start()
            {
                return StartDueSteps();
            }

            public override bool Advance(float deltaTime)
            {
                running.RemoveAll(step => step.Advance(deltaTime));
                return StartDueSteps();
            }

            // Parallel: starts every step. Sequential: starts steps until one keeps running, so
            // steps that last 0 s chain within the same frame.
            private bool StartDueSteps()
            {
                while (next < sequence.steps.Count && (sequence.Parallel || running.Count == 0))
                {
                    var step = Create(sequence.steps[next++], target);
                    if (!step.Start())
                    {
                        running.Add(step);
                    }
                }
                return running.Count == 0;
            }
        }
    }
}
