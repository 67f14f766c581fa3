using UnityEngine.Events;

namespace TapFramework.Utils.Extensions
{
    /// <summary>
    /// Dispatch invokes the action with no null check: the action must be set.
    /// </summary>
    public static class UnityActionExtensions
    {
        public static void Dispatch(this UnityAction action)
        {
            action.Invoke();
        }

        public static void Dispatch<T0>(this UnityAction<T0> action, T0 arg0)
        {
            action.Invoke(arg0);
        }

        public static void Dispatch<T0, T1>(this UnityAction<T0, T1> action, T0 arg0, T1 arg1)
        {
            action.Invoke(arg0, arg1);
        }
    }
}
