/*
 * Represents a starbox or mastery box reward. It shows a fixed sprite, a localised title and the
 * amount, and when claimed it adds boxes of the type derived from its Id inside a game-state save,
 * then sends a tracking event. Init must run first so the amount used for tracking is set.
 */
using UnityEngine;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.Core
{
    public class StarboxRewardController : RewardController
    {
        [Inject]
        public IGameStateService GameStateService { private get; set; }

        [Inject]
        public StarBoxStateService StarBoxStateService { private get; set; }

        [Inject]
        public ITrackingService TrackingService { private get; set; }

        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        /// <summary>
        /// Holds the amount given to Init and is reported as the E3 tracking value.
        /// </summary>
        private int starBoxesRewarded;

        public override System.Collections.Generic.IEnumerator<Sprite> GetSprite(DownloadMonitor monitor = null)
        {
            return Coroutines.Coroutines.Yield(spriteLibraryController.GetSprite("ic_energy"));
        }

        public override string GetTitleText()
        {
            return LocalisationService.GetText("reward.masterybox");
        }

        public override string GetSubtitleText()
        {
            return Amount.ToString();
        }

        public override void Claim()
        {
            // Only the Id "masterybox" maps to MasteryBox, and any other Id is treated as StarBox.
            var type = Id == "masterybox" ? BoxType.MasteryBox : BoxType.StarBox;
            // The boxes are added and tracked in the same save callback. Track runs after Add, so
            // the totals it reads are taken after this claim's boxes are added.
            GameStateService.Save(() =>
            {
                StarBoxStateService.Add(type, Config.Amount);
                Track(type);
            });
        }

        public void Init(RewardConfig config, string id, int amount, SpriteLibraryController rewardsSpriteLibrary)
        {
            // The amount is stored before base.Init so that tracking keeps the value this reward
            // was created with.
            starBoxesRewarded = amount;
            base.Init(config, id, amount, rewardsSpriteLibrary);
        }


        private void Track(BoxType type)
        {
            string name = type == BoxType.MasteryBox ? TrackingValues.StarBox.Mastery : TrackingValues.StarBox.Star;

            var dictionary = new System.Collections.Generic.Dictionary<string, object>
            {
                { TrackingKeys.StarBox.IType, name },
                { TrackingKeys.StarBox.UserAction, TrackingValues.StarBox.Buy },
                { TrackingKeys.Purchase.E1, StarBoxStateService.GetAmount(BoxType.StarBox) },
                { TrackingKeys.Purchase.E2, StarBoxStateService.GetAmount(BoxType.MasteryBox) },
                { TrackingKeys.Purchase.E3, starBoxesRewarded }
            };
            TrackingService.Track(TrackingId.StarBox, dictionary);
        }
    }
}
