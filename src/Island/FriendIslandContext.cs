/*
 * Registers the services and controllers that a friend's island scene needs in the injection
 * binder, and removes them again when the scene is left. Bind first creates the tooltips
 * controller through the injection factory, sets it up for friends and binds that exact instance.
 * It then binds the remaining twelve types as singletons. Unbind removes the same thirteen types,
 * so the two lists must change together.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class FriendIslandContext : IInjectionContext
    {          
        public void Bind(strange.extensions.injector.api.IInjectionBinder binder)
        {
            // The factory comes from the same binder, so the controller is created through the
            // container rather than with new.
            InjectionFactory injectionFactory = binder.GetInstance<InjectionFactory>();
            IslandTooltipsController islandTooltipsController = injectionFactory.Create<IslandTooltipsController>();
            // InitForFriends must run before the instance is bound, because consumers resolve this
            // already-configured object.
            islandTooltipsController.InitForFriends();
            
            // ToValue hands out this one configured instance, whereas ToSingleton below lets the
            // container create each instance on first request.
            binder.Bind<IslandTooltipsController>().ToValue(islandTooltipsController);
            binder.Bind<GridMap>().ToSingleton();
            binder.Bind<IsoItemViewControllerService>().ToSingleton();
            binder.Bind<IslandSelectionProvider>().ToSingleton();
            binder.Bind<SelectedIsoItemProvider>().ToSingleton();
            binder.Bind<SelectionViewController>().ToSingleton();
            binder.Bind<IslandMovementController>().ToSingleton();
            binder.Bind<IsoItemViewFactory>().ToSingleton();
            binder.Bind<IsoItemSpriteRegistry>().ToSingleton();
            binder.Bind<SeasonalSpriteRegistry>().ToSingleton();
            binder.Bind<IslandIsoItemDownloader>().ToSingleton();
            binder.Bind<SeasonalDownloader>().ToSingleton();
            binder.Bind<FloatingTextController>().ToSingleton();
        }

        public void Unbind(strange.extensions.injector.api.IInjectionBinder binder)
        {
            // Mirrors Bind one for one. A type added to Bind without a matching line here would
            // stay bound after the friend context is removed.
            binder.Unbind<IslandTooltipsController>();
            binder.Unbind<GridMap>();
            binder.Unbind<IsoItemViewControllerService>();
            binder.Unbind<IslandSelectionProvider>();
            binder.Unbind<SelectedIsoItemProvider>();
            binder.Unbind<SelectionViewController>();
            binder.Unbind<IslandMovementController>();
            binder.Unbind<IsoItemViewFactory>();
            binder.Unbind<IsoItemSpriteRegistry>();
            binder.Unbind<SeasonalSpriteRegistry>();
            binder.Unbind<IslandIsoItemDownloader>();
            binder.Unbind<SeasonalDownloader>();
            binder.Unbind<FloatingTextController>();
        }
    }
}
