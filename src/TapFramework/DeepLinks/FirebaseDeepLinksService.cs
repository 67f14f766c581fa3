/*
 * Subscribes to Firebase Dynamic Links and reports the origin query value of each received link
 * through DeeplinkCallback. Initialize adds the subscription and the finalizer removes it.
 * Exceptions from either are logged rather than thrown, so a Firebase failure does not break the
 * loop that initializes the remaining services.
 */
using System;
using TapFramework.Utils.Parse;
using Firebase.DynamicLinks;
using TapFramework.Utils.Extensions;
using UnityEngine;
using UnityEngine.Events;

namespace TapFramework.DeepLinks
{
    public class FirebaseDeepLinksService : IDeepLinksService
    {
        public UnityAction<string> DeeplinkCallback { get; set; }

        public void Initialize()
        {
            try
            {
                DynamicLinks.DynamicLinkReceived += OnDeepLinkCallback;
            }
            catch (Exception e)
            {
                Debug.LogError($"[FirebaseDeepLinksService] An exception has occured: {e.Message}");
            }
        }
            
        private void OnDeepLinkCallback(object sender, EventArgs args)
        {
            var receivedDynamicLinkEventArgs = args as ReceivedDynamicLinkEventArgs;
            // Only the query part of the received link's URL is searched for the origin parameter.
            var origin = URLUtils.GetQueryValue(receivedDynamicLinkEventArgs.ReceivedDynamicLink.Url.Query, "origin");
            DeeplinkCallback.Dispatch(origin);
        }
            
        ~FirebaseDeepLinksService()
        {
            try
            {
                DynamicLinks.DynamicLinkReceived -= OnDeepLinkCallback;
            }
            catch (Exception e)
            {
                Debug.LogError($"[FirebaseDeepLinksService] An exception has occured: {e.Message}");
            }
        }
    }
}
