using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace TapFramework.Utils.Physics
{
    /// <summary>
    /// Passes the pointer events of its GameObject's collider on to listeners.
    /// </summary>
    public class Collider2DCallbacksHandler : MonoBehaviour, IPointerDownHandler
    {
        public UnityAction<PointerEventData> PointerDown;

        public void OnPointerDown(PointerEventData eventData)
        {
            if (PointerDown != null)
            {
                PointerDown(eventData);
            }
        }
    }
}
