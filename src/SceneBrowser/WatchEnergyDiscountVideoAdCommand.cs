/*
 * Rewarded video ad command for the energy discount. Before the base ad flow starts, it saves the
 * funnel state as HasWatchedAd. On a successful result it saves scenes as discounted and asks the
 * scene browser to schedule its discount update. The overrides supply the ad unit and the tracking
 * data.
 */
using System.Collections;
using System.Collections.Generic;
using NLog;
using Alsanor.Adv5.SceneBrowser;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using Alsanor.Adv5.VideoAds;

namespace Alsanor.Adv5.SceneBrowser
{
    class WatchEnergyDiscountVideoAdCommand : WatchVideoAdCommand
    {
        [Inject] public IGameStateService GameStateService { private get; set; }
        [Inject] public SceneBrowserController SceneBrowserController { private get; set; }
        [Inject] public EnergyStateService EnergyStateService { private get; set; }
        [Inject] public ConstantsConfigService ConstantsConfigService { private get; set; }
        [Inject] public TutorialStateService TutorialStateService { private get; set; }

        private readonly Log Log = Log.Logger<WatchEnergyDiscountVideoAdCommand>();

        public WatchEnergyDiscountVideoAdCommand(string videoId) : base(videoId)
        {
        }

        public override IEnumerator Execute()
        {
            // The state is saved before the ad plays, so it is recorded as HasWatchedAd even when
            // the result is not Success.
            GameStateService.Save(() => TutorialStateService.SetEnergyDiscountState(FunnelEnergyDiscountState.HasWatchedAd));
            return base.Execute();
        }

        protected override string GetAdUnitId()
        {
            return VideoAdsConstants.EnergyDiscountAdUnitId;
        }

        /// <summary>
        /// Reports the current discount amount against the daily cap, along with the energy
        /// discount origin value.
        /// </summary>
        protected override Dictionary<string, object> GetTrackingData()
        {
            return new Dictionary<string, object>()
            {
                {TrackingKeys.VideoAds.CurrentViewCap, EnergyStateService.EnergyState.DiscountAmount},
                {TrackingKeys.VideoAds.DailyViewCap, ConstantsConfigService.EnergyConstantsConfig.MaxEnergyDiscountsPerDay},
                {TrackingKeys.VideoAds.Orgn, TrackingValues.VideoAds.EnergyDiscount}
            };
        }

        protected override void HandleResult(VideoAdResult result)
        {
            Log.Debug("Video ad result: {0}", result.ToString());
            // Any other result is only logged; no discount is granted.
            if (result == VideoAdResult.Success)
            {
                GameStateService.Save(EnergyStateService.SetScenesDiscounted);
                SceneBrowserController.ScheduleEnergyDiscountUpdate();
            }
        }
    }
}
