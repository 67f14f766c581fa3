namespace TapFramework.Utils.AnimationSequencer
{
    /// <summary>
    /// A step that plays on its sequence's target (the nearest one up the sequence tree).
    /// </summary>
    public abstract class BaseAnimation<T> : IAnimationStep
    {
        /// <summary>
        /// Starts the animation and returns how many seconds the step lasts.
        /// </summary>
        protected abstract float Execute(T target);

        float IAnimationStep.Execute(object target)
        {
            return Execute((T)target);
        }
    }

    internal interface IAnimationStep
    {
        float Execute(object target);
    }
}
