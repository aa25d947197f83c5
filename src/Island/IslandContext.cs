// What the home island binds while it is loaded: the grid, iso item views, selection and downloads of the player's
// island (as FriendIslandContext does for a friend's), plus the floating friend names and the landmark icons.
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Landmark;
using strange.extensions.injector.api;

namespace Alsanor.Adv5.Island
{
    public class IslandContext : IInjectionContext
    {
        public void Bind(IInjectionBinder binder)
        {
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
            binder.Bind<FloatingFriendController>().ToSingleton();
            binder.Bind<LandmarkIconDownloader>().ToSingleton();
        }

        public void Unbind(IInjectionBinder binder)
        {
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
            binder.Unbind<FloatingFriendController>();
            binder.Unbind<LandmarkIconDownloader>();
        }
    }
}
