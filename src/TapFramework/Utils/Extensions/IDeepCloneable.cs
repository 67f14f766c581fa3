namespace TapFramework.Utils.Extensions
{
    public interface IDeepCloneable<T>
    {
        /// <summary>
        /// A copy that shares no mutable state with the original.
        /// </summary>
        T DeepClone();
    }
}
