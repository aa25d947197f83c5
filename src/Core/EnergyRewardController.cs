/*
 * Represents a plain energy reward. It shows a fixed "ic_energy" icon from the sprite library,
 * uses the localised Energy reward name as its title and the amount as its subtitle, and on claim
 * adds exactly Amount energy.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.Core
{
    public class EnergyRewardController : RewardController
    {
        [Inject]
        public EnergyStateService EnergyStateService { private get; set; }

        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        public void Init(RewardConfig config, string id, int amount, SpriteLibraryController spriteLibraryController)
        {
            // Forwards to the protected base Init so callers can initialise this reward. The
            // sprite library passed here must be non-null for GetSprite.
            base.Init(config, id, amount, spriteLibraryController);
        }

        public override IEnumerator<Sprite> GetSprite(DownloadMonitor monitor = null)
        {
            return spriteLibraryController.GetSprite("ic_energy").Yield();
        }

        public override string GetTitleText()
        {
            return LocalisationService.GetRewardName( RewardType.Energy );
        }

        public override string GetSubtitleText()
        {
            return Amount.ToString();
        }

        public override void Claim()
        {
            EnergyStateService.AddEnergy(Amount);
        }
    }
}
