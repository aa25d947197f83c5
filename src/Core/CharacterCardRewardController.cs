/*
 * Represents a character-card reward. It loads the card image from a per-character asset bundle,
 * labels the reward with the character's name and a progress subtitle, and on claim adds a card
 * through PhotobookStateService. Init must run before any other member, because every method
 * dereferences PhotoConfig. Init also routes the character id into the base Id and fixes the
 * amount at one.
 */
using System;
using System.Collections.Generic;
using NLog;
using UnityEngine;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.Core
{
    public class CharacterCardRewardController : RewardController
    {
        private readonly Log Log = Log.Logger<CharacterCardRewardController>();

        [Inject]
        public PhotobookStateService PhotobookStateService { private get; set; }

        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        [Inject]
        public AssetBundleService AssetBundleService { private get; set; }

        public PhotoConfig PhotoConfig { get; private set; }
        public int CardIndex { get; private set; }

        public void Init(RewardConfig config, PhotoConfig photoConfig, int cardIndex)
        {
            PhotoConfig = photoConfig;
            CardIndex = cardIndex;
            // No sprite library is passed because GetSprite loads from an asset bundle instead.
            Init(config, photoConfig.CharacterId, 1, null);
        }


        public override IEnumerator<Sprite> GetSprite(DownloadMonitor monitor = null)
        {
            // The bundle path and the asset name inside it come from two separate format
            // constants, both keyed by the character id.
            var assetBundle = String.Format(AssetBundleConstants.CharacterCardBundlePathFormat, PhotoConfig.CharacterId);
            return AssetBundleService.LoadAssetBundle( assetBundle, monitor )
                .Catch(exception => {
                    Log.Warn("No characterCard asset bundle found: {0}", assetBundle);
                    // The Catch handler logs and hands on null, so a missing bundle reaches
                    // ExtractCharacterPrefab and ends as a null sprite rather than an error.
                    return null; })
                .ContinueWith(handle => { return ExtractCharacterPrefab(handle);});
        }

        private Sprite ExtractCharacterPrefab(AssetBundle assetBundle)
        {
            if(assetBundle != null)
                return assetBundle.LoadAsset<Sprite>( String.Format(AssetBundleConstants.CharacterCardBundleFormat, PhotoConfig.CharacterId) );
            else
                return null;
        }

        public override string GetTitleText()
        {
            return LocalisationService.GetCharacterName(PhotoConfig.CharacterId);
        }

        public override string GetSubtitleText()
        {
            // Named placeholders receive the current card count and the count required, e.g.
            // CardIndex 3 and CardsRequired 5.
            return LocalisationService.GetText("reward.charactercard.subtitle", "cards_current", CardIndex, "cards_needed", PhotoConfig.CardsRequired);
        }

        public override void Claim()
        {
            PhotobookStateService.IncreaseCards(PhotoConfig);
        }
    }
}
