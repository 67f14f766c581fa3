using System.Collections.Generic;
using UnityEngine;

namespace TapFramework.Utils.AnimationSequencer
{
    /// <summary>
    /// A tree of animation steps. A sequential sequence plays its steps one after another, a
    /// parallel one all at once; either ends when its last step ends. An animation step plays on
    /// the target of the nearest sequence up the tree that has one.
    /// </summary>
    public class AnimationSequence
    {
        // Each step is an IAnimationStep or an AnimationSequence.
        internal readonly List<object> steps = new List<object>();

        public AnimationSequence()
        {
        }

        public AnimationSequence(bool parallel)
        {
            Parallel = parallel;
        }

        /// <summary>
        /// The target is typed MonoBehaviour, not object: a UnityEngine.Object converts to bool,
        /// and with an object parameter the call would pick the bool constructor.
        /// </summary>
        public AnimationSequence(MonoBehaviour target)
        {
            Target = target;
        }

        public bool Parallel { get; private set; }
        public object Target { get; private set; }
        public int Count { get { return steps.Count; } }

        /// <summary>
        /// Appends an animation step; null is ignored.
        /// </summary>
        public void Enqueue<T>(BaseAnimation<T> animation)
        {
            if (animation != null)
            {
                steps.Add(animation);
            }
        }

        /// <summary>
        /// Appends a sub-sequence as one step; null is ignored.
        /// </summary>
        public void Enqueue(AnimationSequence sequence)
        {
            if (sequence != null)
            {
                steps.Add(sequence);
            }
        }

        public void Add(AnimationSequence sequence)
        {
            Enqueue(sequence);
        }
    }
}
