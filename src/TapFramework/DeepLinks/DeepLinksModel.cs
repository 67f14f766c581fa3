/*
 * Collects deep-link services, forwards each origin they report as a DeepLinkCalledSignal, and
 * keeps the first reported origin as the install origin stored under "DeepLinks.InstallOrigin".
 * Initialize should run after the services are added, because it starts only the services already
 * in the list. It then waits ten seconds, falls back to "default" if nothing was saved, and
 * dispatches DeepLinkInitializedSignal with the stored value.
 */
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using TapFramework.Utils.Behaviours;
using TapFramework.PlayerPrefs;
using UnityEngine;

namespace TapFramework.DeepLinks
{
    [UsedImplicitly]
    public class DeepLinksModel
    {
        [Inject] private DeepLinkInitializedSignal deepLinkInitialized;
        [Inject] private DeepLinkCalledSignal deepLinkCalled;

        private readonly List<IDeepLinksService> services;
        private const float WAIT_TIME_SEC = 10f;
        private const string DEFAULT_INSTALL_ORIGIN = "default";
        private readonly StringPP installOrigin = new StringPP("DeepLinks.InstallOrigin", null);
        public DeepLinksModel()
        {
            services = new List<IDeepLinksService>();
        }

        public void Initialize()
        {
            foreach (var service in services)
            {
                service.Initialize();
            }
            CoroutineManager.StartCoroutine(WaitAndSetInstallOrigin());
        }

        public void AddService(IDeepLinksService service)
        {
            service.DeeplinkCallback += OnDeeplinkCallback;
            services.Add(service);
        }

        private void OnDeeplinkCallback(string origin)
        {
            deepLinkCalled.Dispatch(origin);
            TrySaveInstallOrigin(origin);
        }

        private void TrySaveInstallOrigin(string origin)
        {
            // Only the first non-empty origin is kept; later links, and the default fallback,
            // change nothing once a value exists, while an empty origin leaves the slot open.
            if (string.IsNullOrEmpty(installOrigin.Value))
            {
                installOrigin.Value = origin;
            }
        }

        private IEnumerator WaitAndSetInstallOrigin()
        {
            // Links arriving within this window can still set the origin before the fallback is
            // applied.
            yield return new WaitForSeconds(WAIT_TIME_SEC);
            TrySaveInstallOrigin(DEFAULT_INSTALL_ORIGIN);
            deepLinkInitialized.Dispatch(installOrigin);
        }
        
        ~DeepLinksModel()
        {
            foreach (var service in services)
            {
                service.DeeplinkCallback -= OnDeeplinkCallback;
            }
        }
    }
}
