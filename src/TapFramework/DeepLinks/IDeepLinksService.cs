/*
 * Contract for a deep-link source: it is started by Initialize and reports origins through
 * DeeplinkCallback.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TapFramework.DeepLinks
{
    public interface IDeepLinksService
    {
        void Initialize();
        UnityAction<string> DeeplinkCallback { get; set; }
    }
}
