/*
 * Represents an energy-refill reward whose Id names an energy offer. The Id serves as the sprite
 * name, as part of the subtitle localisation key, and as the key into EnergyOfferConfigService.
 * Claiming grants a multiple of the player's maximum energy.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.Core
{
    public class EnergyRefillRewardController : RewardController
    {
        [Inject]
        public EnergyOfferConfigService EnergyOfferConfigService { private get; set; }

        [Inject]
        public EnergyStateService EnergyStateService { private get; set; }

        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        public void Init(RewardConfig config, string id, int amount, SpriteLibraryController spriteLibraryController)
        {
            // The base Init is protected, so this public wrapper is what lets outside callers set
            // up the controller.
            base.Init(config, id, amount, spriteLibraryController);
        }


        public override IEnumerator<Sprite> GetSprite(DownloadMonitor monitor = null)
        {
            return spriteLibraryController.GetSprite(Id).Yield();
        }

        public override string GetTitleText()
        {
            return LocalisationService.GetRewardName(RewardType.Energyrefill);
        }

        public override string GetSubtitleText()
        {
            // For example, Id "small" looks up "popup.energy.small.title".
            return LocalisationService.GetText( string.Format("popup.energy.{0}.title", Id) );
        }

        public override void Claim()
        {
            // The offer's Refill factor scales MaxEnergy, so MaxEnergy 30 with Refill 2 adds 60.
            int refill = EnergyStateService.EnergyState.MaxEnergy * EnergyOfferConfigService.GetConfig(Id).Refill;
            EnergyStateService.AddEnergy(refill);
        }
    }
}
