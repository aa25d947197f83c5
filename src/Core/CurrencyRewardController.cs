/*
 * Represents a currency reward. The sprite comes from the shared sprite library under a name
 * derived from the currency type, the title is the localised currency name, and the subtitle is
 * the raw amount. Claiming adds the amount through CurrencyStateService. Init needs a non-null
 * sprite library, because GetSprite reads it.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.Core
{
    public class CurrencyRewardController : RewardController
    {
        [Inject]
        public CurrencyStateService CurrencyStateService { private get; set; }

        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        public CurrencyType Type { get; private set; }

        public void Init(RewardConfig config, string id, CurrencyType type, int amount, SpriteLibraryController spriteLibraryController)
        {
            Type = type;
            Init(config, id, amount, spriteLibraryController);
        }


        public override IEnumerator<Sprite> GetSprite(DownloadMonitor monitor = null)
        {
            // Yield wraps the library lookup in the IEnumerator<Sprite> that the base signature
            // requires.
            return spriteLibraryController.GetSprite(GetSpriteName()).Yield();
        }
        public override string GetTitleText()
        {
            return LocalisationService.GetCurrencyName(Type);
        }

        public override string GetSubtitleText()
        {
            return Amount.ToString();
        }

        public override void Claim()
        {
            CurrencyStateService.AddCurrency(ToCostConfig());
        }

        private string GetSpriteName()
        {
            // Three types have fixed icon names, and any other type falls back to "ic_" plus its
            // AsString form. A new currency therefore needs a sprite under that derived name.
            switch (Type)
            {
                case CurrencyType.Coins:
                    return "ic_coin";
                case CurrencyType.Diamonds:
                    return "ic_diamond";
                case CurrencyType.Compasses:
                    return "ic_compass";
                default:
                    return "ic_" + Type.AsString();
            }
        }

        private CostConfig ToCostConfig()
        {
            // Packs the type and the base Amount into the CostConfig that AddCurrency accepts.
            return new CostConfig() { CurrencyType = Type, Amount = Amount };
        }
    }
}
