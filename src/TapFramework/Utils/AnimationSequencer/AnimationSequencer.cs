using System.Collections.Generic;
using TapFramework.Utils.Behaviours;
using UnityEngine;
using UnityEngine.Events;

namespace TapFramework.Utils.AnimationSequencer
{
    /// <summary>
    /// Plays animation sequences on the engine's frames; several may play at once.
    /// </summary>
    public class AnimationSequencer : Singleton<AnimationSequencer>
    {
        /// <summary>
        /// Raised when the last playing sequence ends.
        /// </summary>
        public UnityAction OnAllSequencesComplete;

        private readonly List<StepRunner> running = new List<StepRunner>();

        /// <summary>
        /// How many sequences are playing.
        /// </summary>
        public int RunningCount { get { return running.Count; } }

        /// <summary>
        /// Starts the sequence at once; null is ignored. A sequence whose steps all last 0 s ends
        /// here, and raises OnAllSequencesComplete when no other is playing.
        /// </summary>
        public void RunSequence(AnimationSequence sequence)
        {
            if (sequence == null)
            {
                return;
            }
            var runner = new StepRunner.SequenceRunner(sequence, sequence.Target);
            if (!runner.Start())
            {
                running.Add(runner);
            }
            else if (running.Count == 0 && OnAllSequencesComplete != null)
            {
                OnAllSequencesComplete();
            }
        }

        private void Update()
        {
            if (running.Count == 0)
            {
                return;
            }
            // A runner leaves the list only after its Advance, so a sequence started from inside
            // a step joins the list and does not report completion on its own.
            foreach (var runner in running.ToArray())
            {
                if (runner.Advance(Time.deltaTime))
                {
                    running.Remove(runner);
                }
            }
            if (running.Count == 0 && OnAllSequencesComplete != null)
            {
                OnAllSequencesComplete();
            }
        }
    }
}
