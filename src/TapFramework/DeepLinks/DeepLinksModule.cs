/*
 * Registers the deep-link signals and model as singletons. At initialization it adds a Firebase
 * service only when FirebaseDependencies.Check returns true and always adds the Facebook service.
 * It then starts the model last, so both added services are initialized.
 */
using Firebase.DynamicLinks;
using TapFramework.Strange;
using TapFramework.Utils.Tools;

namespace TapFramework.DeepLinks
{
    public class DeepLinksModule : ContextModule
    {
        public override void MapBindings()
        {
            injectionBinder.Bind<DeepLinkCalledSignal>().ToSingleton();
            injectionBinder.Bind<DeepLinkInitializedSignal>().ToSingleton();
            injectionBinder.Bind<DeepLinksModel>().ToSingleton();
        }

        public override void Initialize()
        {
            var deepLinksModel = GetInstance<DeepLinksModel>();

            if (FirebaseDependencies.Check())
            {
                deepLinksModel.AddService(new FirebaseDeepLinksService());
            }

            deepLinksModel.AddService(new FacebookDeepLinksService());
            deepLinksModel.Initialize();
        }
    }
}
