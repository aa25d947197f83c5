/*
 * Runs the estate-upgrade tutorial as one coroutine chain. It locks the back button and touch
 * input, hides the HUD, pans to the estate and highlights it. It then walks the player through
 * tapping the estate, starting construction in the upgrade popup, waiting out the timer and
 * tapping again to finish. Speech bubbles come from the additively loaded
 * UpgradeBuildingTutorialController, whose instance is passed along the chain. The estate's
 * LastCoinsCollect is set to the current time at the start and written back to its earlier value
 * at the end, and the back button and touch blocking are released only after the tutorial steps.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class StartUpgradeBuildingTutorialCommand : ICommand
    {
        /// <summary>
        /// Area passed to AwaitTouchCommand for both estate taps: 1300 by 870, starting at the
        /// origin.
        /// </summary>
        public static readonly Rect EstateRect = new Rect(0, 0, 1300, 870);

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public IScheduler Scheduler { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        [Inject]
        public SceneLoader SceneLoader { private get; set; }

        [Inject]
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        [Inject]
        public IsoItemStateService IsoItemStateService { private get; set; }

        [Inject]
        public IslandUIController IslandUiController { private get; set; }

        [Inject]
        public IsoItemViewControllerService IsoItemViewControllerService { private get; set; }

        [Inject]
        public ITrackingService TrackingService { private get; set; }

        [Inject]
        public IBackButtonService BackButtonService { private get; set; }

        [Inject]
        public IslandTooltipsController IslandTooltipsController { private get; set; }

        public void Execute()
        {
            // Back navigation stays disabled and locked for the whole tutorial; the chain's last
            // steps unlock and re-enable it.
            BackButtonService.Disable(false);
            BackButtonService.IsLocked = true;

            // First() throws if no item with the estate config id exists, so the estate must
            // already be on the island.
            IsoItemState estate = IsoItemStateService.CurrentIsoItems.FindWithConfigId(FunnelConstants.EstateId).First();
            IsoItemView estateView = IsoItemViewControllerService.GetViewController(estate).View;

            // Read before the upgrade starts, so this is the duration of the level being upgraded
            // from. The chain later waits this many seconds plus 1.5, so 10 becomes 11.5.
            var estateDuration = estate.CurrentLevelConfig().Upgrade.Duration;

            // Kept so the chain can save it back at the end; until then the saved value is the
            // tutorial's start time.
            var prevLastCoinsCollect = estate.LastCoinsCollect;
            GameStateService.Save(() => estate.LastCoinsCollect = Scheduler.UtcNow);

            ErrorAnalyticsService.AddBreadcrumb("building upgrade tutorial: start");

            IslandUiController.Hide();

            // Each ContinueWith step begins after the one before it, and steps that yield a value,
            // such as the scene loads, pass it to the next lambda. Touches are blocked before the
            // HUD and loading screen go away, and they are unblocked only near the end.
            CoroutinesExtension.StartAndCatch(InjectionFactory.Create<BlockTouchInFunnelCommand>().Execute()
                .ContinueWith(() => InjectionFactory.Create<HideHudCommand>().Execute())
                .ContinueWith(() => InjectionFactory.Create<HideLoadingScreenCommand>().Execute())
                .ContinueWith(() => AwaitConstants.WaitThreeQuarterSecond)
                .ContinueWith(() =>
                {
                    // The block body discards anything Execute returns, so the chain waits only on
                    // the short delay after the pan, not on the pan itself.
                    InjectionFactory.Create<PanToIsoItemWhenIslandLoadedCommand>(estate).Execute();
                })
                .ContinueWith(() => AwaitConstants.WaitQuaterSecond)
                .ContinueWith(() => SpriteEffectFactory.AddButtonHighlight(estateView.Item.gameObject))
                .ContinueWith(() => SceneLoader.Load<UpgradeBuildingTutorialController>(typeof (UpgradeBuildingTutorialRoot), LoadSceneMode.Additive))
                .ContinueWith(speechBubbleController =>
                {
                    ErrorAnalyticsService.AddBreadcrumb("building upgrade tutorial: tap on estate");
                    TrackingService.TrackFunnel(FunnelTrackingStep.UpgradeEstateStart);

                    // First bubble, shown for the estate tap; it fades out once AwaitTouchCommand
                    // reports a touch inside EstateRect.
                    speechBubbleController.FadeIn("tutorial.building_upgrade1");

                    // This inner chain is returned so the outer steps after it, which restore the
                    // UI, run only once it ends. After the popup part, it shows the second bubble,
                    // blocks touches again and waits out the timer. It then shows the third
                    // bubble, waits for a second estate tap, restores the island HUD, finishes the
                    // upgrade through FinishUpgrade and fades the bubble out.
                    return InjectionFactory.Create<AwaitTouchCommand>(EstateRect).Execute().ContinueWith(() => speechBubbleController.FadeOut())
                        .ContinueWith(() => SceneLoader.Load<UpgradeBuildingPopupController>(typeof (UpgradeBuildingPopupRoot), LoadSceneMode.Additive, true))
                        .ContinueWith(popupController =>
                        {
                            ErrorAnalyticsService.AddBreadcrumb("building upgrade tutorial: tap on upgrade button");
                            TrackingService.TrackFunnel(FunnelTrackingStep.UpgradeEstateMainScreen);

                            // The player continues only by touching the popup's start-construction
                            // button. The estate highlight added before the first tap is removed
                            // here, before construction starts and tooltips appear.
                            return popupController.InitForFunnel(estate)
                                .ContinueWith(() => InjectionFactory.Create<AwaitTouchCommand>(popupController.SceneRoot.StartConstructionButton).Execute())
                                .ContinueWith(() => SpriteEffectFactory.RemoveButtonHighlight(estateView.Item.gameObject))
                                .ContinueWith(() => popupController.StartConstruction())
                                .ContinueWith(() => IslandTooltipsController.Display())
                                .ContinueWith(() => TrackingService.TrackFunnel(FunnelTrackingStep.UpgradeEstateTimer));
                        })
                        .ContinueWith(() => speechBubbleController.FadeIn("tutorial.building_upgrade2"))
                        .ContinueWith(() => InjectionFactory.Create<BlockTouchInFunnelCommand>().Execute())
                        .ContinueWith(() => new WaitForSeconds(estateDuration + 1.5f))
                        .ContinueWith(() => speechBubbleController.FadeOut())
                        .ContinueWith(() => AwaitConstants.WaitThreeQuarterSecond)
                        .ContinueWith(() => speechBubbleController.FadeIn("tutorial.building_upgrade3"))
                        .ContinueWith(() => ErrorAnalyticsService.AddBreadcrumb("building upgrade tutorial: tap on estate #2"))
                        .ContinueWith(() => InjectionFactory.Create<AwaitTouchCommand>(EstateRect).Execute())
                        .ContinueWith(() => InjectionFactory.Create<DisplayHudCommand>(HudGroupType.Island).Execute())
                        .ContinueWith(() => InjectionFactory.Create<FinishUpgrade>().Respond(estate))
                        .ContinueWith(() => TrackingService.TrackFunnel(FunnelTrackingStep.UpgradeEstateComplete))
                        .ContinueWith(() => speechBubbleController.FadeOut());
                })
                .ContinueWith(() => IslandUiController.Display())
                .ContinueWith(() => GameStateService.Save(() => estate.LastCoinsCollect = prevLastCoinsCollect))
                .ContinueWith(() => InjectionFactory.Create<UnblockTouchInFunnelCommand>().Execute())
                .ContinueWith(() =>
                {
                    // Unlocked before Enable, the reverse of the order used at the start.
                    BackButtonService.IsLocked = false;
                    BackButtonService.Enable(false);
                })
                .ContinueWith(() => ErrorAnalyticsService.AddBreadcrumb("building upgrade tutorial: complete")));
        }
    }
}
