using UnityEngine;

namespace TapFramework.Gameplay
{
    public class GameplayCamera : MonoBehaviour
    {
        /// <summary>
        /// Turns on the Camera of this GameObject.
        /// </summary>
        public void Activate()
        {
            GetComponent<Camera>().enabled = true;
        }
    }
}
