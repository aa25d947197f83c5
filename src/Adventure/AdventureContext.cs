// What an adventure scene binds while it is loaded: its session, graph, gestures, slots and hints.
using Alsanor.Adv5.Core;
using strange.extensions.injector.api;

namespace Alsanor.Adv5.Adventure
{
    public class AdventureContext : IInjectionContext
    {
        public void Bind(IInjectionBinder binder)
        {
            binder.Bind<AdventureSession>().ToSingleton();
            binder.Bind<AdventureSceneConfig>().ToSingleton();
            binder.Bind<AdventureSceneCommandFactory>().ToSingleton();
            binder.Bind<AdventureSceneGestureController>().ToSingleton();
            binder.Bind<SlotsController>().ToSingleton();
            binder.Bind<AdventureHintController>().ToSingleton();
            binder.Bind<AdventureCharacterDownloader>().ToSingleton();
        }

        public void Unbind(IInjectionBinder binder)
        {
            binder.Unbind<AdventureSession>();
            binder.Unbind<AdventureSceneConfig>();
            binder.Unbind<AdventureSceneCommandFactory>();
            binder.Unbind<AdventureSceneGestureController>();
            binder.Unbind<SlotsController>();
            binder.Unbind<AdventureHintController>();
            binder.Unbind<AdventureCharacterDownloader>();
        }
    }
}
