/*
 * Represents a reward of a single iso item identified by Id. The sprite is fetched through
 * GetIsoItemSpriteCommand, the title is a fixed localised label, and the subtitle is the item's
 * name. Claiming builds a new item state from the item's config and adds it to the inventory. The
 * config looked up during Claim is kept for GetRewardConfig.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.Core
{
    public class IsoItemRewardController : RewardController
    {
        private IsoItemConfig rewardConfig;

        [Inject]
        public IsoItemConfigService IsoItemConfigService { private get; set; }

        [Inject]
        public IsoItemStateService IsoItemStateService { private get; set; }

        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        [Inject]
        public InventoryStateService InventoryStateService { private get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        public void Init(RewardConfig config, string isoItemId)
        {
            // Amount is fixed at one and no sprite library is passed, since sprites come from the
            // command.
            Init(config, isoItemId, 1, null);
        }

        public override IEnumerator<Sprite> GetSprite(DownloadMonitor monitor = null)
        {
            // The command is built through InjectionFactory with Id and monitor so that its
            // [Inject] properties are set before Execute.
            return InjectionFactory.Create<GetIsoItemSpriteCommand>(Id, monitor).Execute();
        }

        public override string GetTitleText()
        {
            return LocalisationService.GetText( "reward.iso" );
        }

        public override string GetSubtitleText()
        {
            return LocalisationService.GetIsoItemName( Id );
        }

        public override void Claim()
        {
            rewardConfig = IsoItemConfigService.GetConfig(Id).Value;
            IsoItemState itemState = IsoItemStateHelper.CreateIsoItemFromConfig(rewardConfig, IntVector.Zero, IsoItemConfigService );
            InventoryStateService.AddItem(itemState);
        }

        public IsoItemConfig GetRewardConfig() 
        {
            // Only Claim sets this field, so before the first claim this returns the field's
            // default.
            return rewardConfig;
        }
    }
}
