using UnityEngine;

namespace TapFramework.Utils.Behaviours
{
    /// <summary>
    /// Like Singleton, but the instance is visible to the subclass only.
    /// </summary>
    public abstract class ProtectedSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T instance
        {
            get { return Singleton<T>.Instance; }
        }
    }
}
