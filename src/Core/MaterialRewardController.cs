/*
 * Represents a material reward. Its icon comes from the sprite library under "ic_material_" plus
 * the material Id, the title is the localised material name, and the subtitle is the amount.
 * Claiming adds Amount of that material through MaterialStateService. Rarity is recorded at Init
 * for callers to read.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;
namespace Alsanor.Adv5.Core
{
    public class MaterialRewardController : RewardController
    {
        [Inject]
        public MaterialStateService MaterialStateService { private get; set; }

        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        public Rarity Rarity { get; private set; }

        public void Init(RewardConfig config, string id, Rarity rarity, int amount, SpriteLibraryController spriteLibraryController)
        {
            Rarity = rarity;
            Init(config, id, amount, spriteLibraryController);
        }

        public override IEnumerator<Sprite> GetSprite(DownloadMonitor monitor = null)
        {
            // For example, Id "iron" gives "ic_material_iron". The sprite library from Init must
            // be non-null.
            return spriteLibraryController.GetSprite("ic_material_" + Id).Yield();
        }

        public override string GetTitleText()
        {
            return LocalisationService.GetMaterialName(Id);
        }

        public override string GetSubtitleText()
        {
            return Amount.ToString();
        }

        public override void Claim()
        {
            MaterialStateService.Add( new RequiredMaterialConfig(){ Id = Id, Amount = Amount} );
        }
    }
}
