using UnityEngine;

namespace TapFramework.Utils.Behaviours
{
    /// <summary>
    /// Like Singleton, but the instance is visible to the subclass only.
    /// </summary>
    public abstract class ProtectedSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T cached;

        protected static T instance
        {
            get
            {
                if (cached == null)
                {
                    cached = Object.FindObjectOfType<T>();
                    if (cached == null)
                    {
                        cached = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return cached;
            }
        }
    }
}
