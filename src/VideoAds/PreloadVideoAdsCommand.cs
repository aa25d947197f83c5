/*
 * Requests video ads ahead of time for the two ad units, landmark and energy discount, that may
 * soon be needed. Execute asks a per-feature command whether a preload is worthwhile. For each
 * positive answer it tags the ad unit with its origin for tracking and starts the preload without
 * waiting for it.
 */
using System.Collections.Generic;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.VideoAds
{
    public class PreloadVideoAdsCommand : ICommand
    {
        private readonly NLog.Log Log = NLog.Log.Logger<PreloadVideoAdsCommand>();

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public IVideoAdsService VideoAdsService { private get; set; }

        [Inject]
        public IsoItemStateService IsoItemStateService { private get; set; }

        public void Execute()
        {
            if (AreAnyLandmarkVideoAdsRequired())
                TrackAndRequest(VideoAdsConstants.LandmarkAdUnitId, TrackingValues.VideoAds.Landmark);

            if (AreAnyEnergyDiscountVideoAdsRequired())
                TrackAndRequest(VideoAdsConstants.EnergyDiscountAdUnitId, TrackingValues.VideoAds.EnergyDiscount);
        }

        private bool AreAnyLandmarkVideoAdsRequired()
        {
            // For each landmark config id, every matching player item is passed to its own
            // command. Because LINQ is lazy, Any stops at the first true and later items are never
            // checked. With no landmark items placed the result is false.
            return Landmark.LandmarkConstants.LandmarkIsoItemIds
                .SelectMany(id => IsoItemStateService.PlayerIsoItems.FindWithConfigId(id))
                .Select(landmarkIsoItemState => InjectionFactory.Create<Landmark.ShouldPreloadVideoAdsForLandmarkCommand>(landmarkIsoItemState).Execute())
                .Any(shouldPreload => shouldPreload);
        }

        private bool AreAnyEnergyDiscountVideoAdsRequired()
        {
            return InjectionFactory.Create<ShouldPreloadVideoAdsForEnergyDiscountCommand>().Execute();
        }

        private void TrackAndRequest(string adUnitId, string origin)
        {
            Log.Info("pre requesting video ads for {0} with ad unit id {1}", origin, adUnitId);
            SetTrackingData(adUnitId, origin);
            // Tracking data is set first so it is attached before the request goes out; the
            // preload is started through StartAndCatch and not awaited, so Execute returns at
            // once.
            VideoAdsService.Preload(adUnitId).StartAndCatch();
        }

        private void SetTrackingData(string adUnitId, string origin)
        {
            VideoAdsService.SetTrackingData(adUnitId, new Dictionary<string, object>
            {
                { TrackingKeys.VideoAds.Orgn, origin }
            });
        }
    }
}
