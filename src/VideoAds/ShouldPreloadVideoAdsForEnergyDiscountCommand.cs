/*
 * Decides whether video ads for the energy discount should be preloaded. This is only when the
 * threshold scene is unlocked and the discount is not already active, not hidden and still
 * available. The checks short-circuit from left to right, so later services are not queried once
 * one check fails.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.VideoAds
{
    internal class ShouldPreloadVideoAdsForEnergyDiscountCommand : IResultCommand<bool>
    {
        [Inject] public ConstantsConfigService ConstantsConfigService { private get; set; }
        [Inject] public EnergyStateService EnergyStateService { private get; set; }
        [Inject] public SceneStateService SceneStateService { private get; set; }

        public bool Execute()
        {
            return SceneStateService.HasUnlocked(ConstantsConfigService.TutorialConstantsConfig
                       .SceneVideoAdLevelThreshold) &&
                   !EnergyStateService.AreScenesDiscounted() && !EnergyStateService.IsDiscountHidden() &&
                   EnergyStateService.IsDiscountAvailable();
        }
    }
}
