/*
 * Fetches deferred app-link data from the Facebook SDK and reports the link's origin query value
 * through DeeplinkCallback. If the SDK is already initialized, Initialize activates the app
 * straight away; otherwise it initializes the SDK first and activates from the completion
 * callback. A failed initialization is only logged, and no link is fetched.
 */
using System;
using Facebook.Unity;
using TapFramework.Utils.Parse;
using TapFramework.Utils.Extensions;
using UnityEngine;
using UnityEngine.Events;

namespace TapFramework.DeepLinks
{
    public class FacebookDeepLinksService : IDeepLinksService
    {
        public UnityAction<string> DeeplinkCallback { get; set; }

        public void Initialize()
        {
            if (FB.IsInitialized)
            {
                Debug.Log("[FacebookDeepLinksService] Facebook service already initialized - proceeding with app activation");
                Activate();
                return;
            }

            Debug.Log("[FacebookDeepLinksService] Facebook not initialized - proceeding with initialization");
            FB.Init(OnInitCompleted);
        }

        private void OnInitCompleted()
        {
            if (FB.IsInitialized)
            {
                Debug.Log("[FacebookDeepLinksService] Facebook service initialization completed - proceeding with app activation");
                Activate();
                return;
            }

            Debug.LogError("[FacebookDeepLinksService] Failed to initialize facebook service");
        }

        private void Activate()
        {
            FB.ActivateApp();

            FB.Mobile.FetchDeferredAppLinkData(OnDeepLinkCallback);
        }

        private void OnDeepLinkCallback(IAppLinkResult result)
        {
            // A null result, a null URL, or a URL that does not contain the text "origin" anywhere
            // is dropped; the substring check also matches "origin" in a path or in another
            // parameter name.
            if (result != null && result.TargetUrl != null && result.TargetUrl.Contains("origin"))
            {
                var origin = URLUtils.GetQueryValue(result.TargetUrl, "origin");
                DeeplinkCallback.Dispatch(origin);
            }
        }
    }
}
