using UnityEngine;

namespace TapFramework.Utils.Behaviours
{
    /// <summary>
    /// One component of type T per scene, reached through Instance.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T cached;

        /// <summary>
        /// The live instance in the scene, looked up on first use (and again once it has been
        /// destroyed); a new GameObject carrying one is made when the scene has none.
        /// </summary>
        public static T Instance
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
