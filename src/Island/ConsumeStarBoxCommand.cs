/*
 * Opens one star or mastery box. It rolls three cards from per-card drop tables, builds reward
 * controllers for their rewards, then claims them and consumes the box inside a single game-state
 * save before sending a tracking event. Seasonal iso items are rejected unless the seasonal state
 * has one, and character cards are limited by the photobook's maximum dropping count. For mastery
 * boxes the last card can be forced to an iso item, and a drawn iso item resets the mastery
 * counter and is preselected in the shop. The cards are returned through a coroutine that yields
 * them at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Store;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class ConsumeStarBoxCommand : IResultCommandAsync<StarBoxCard[]>
    {
        /// <summary>
        /// Number of cards per box, also the upper limit when a Next reward moves PickCard to a
        /// later card's table.
        /// </summary>
        private const int CardCount = 3;

        private readonly BoxType boxType;

        [Inject]
        public StarBoxConfigService StarBoxConfigService { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        [Inject]
        public StarBoxStateService StarBoxStateService { private get; set; }

        [Inject]
        public RewardControllerFactory RewardControllerFactory { private get; set; }

        [Inject]
        public SeasonalStateService SeasonalStateService { private get; set; }

        [Inject]
        public PhotobookStateService PhotobookStateService { private get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public ITrackingService TrackingService { protected get; set; }

        public ConsumeStarBoxCommand(BoxType boxType)
        {
            this.boxType = boxType;
        }

        public IEnumerator<StarBoxCard[]> Execute()
        {
            var canDropSeasonalItems = SeasonalStateService.HasStarBoxIsoItem();
            var maxCharacterCardAmount = PhotobookStateService.GetMaximumDroppingCards();
            // The loop below pairs config[i] with rewardControllers[i] by index.
            var config = CreateCardConfigs(CardCount, canDropSeasonalItems, maxCharacterCardAmount);
            var rewardControllers = RewardControllerFactory.Create(config.Select(cardConfig => cardConfig.Reward));
            var starBoxCards = new StarBoxCard[CardCount];
            var boxOutcome = new BoxOutcome();
            for (int i = 0; i < CardCount; i++)
            {
                starBoxCards[i] = new StarBoxCard
                {
                    Rarity = config[i].Rarity,
                    RewardController = rewardControllers[i]
                };
                // Currency and iso item totals are read from the controllers before any of them is
                // claimed.
                PrepareTrackingParameters(boxOutcome, rewardControllers[i]);
            }
            ConsumeBoxes(boxType, starBoxCards);
            // Track runs after ConsumeBoxes, so the box amounts and mastery counter it reports are
            // the values after this opening.
            Track(boxOutcome);
            {
                return Coroutines.Coroutines.Yield(starBoxCards);
            }
        }

        List<StarBoxCardConfig> CreateCardConfigs(int cardCount, bool canDropSeasonalItems, int maxCharacterCardAmount)
        {
            var result = new List<StarBoxCardConfig>();
            for (int i = 0; i < cardCount; i++)
            {
                // Only the last card of a mastery box can be forced, and only when the state
                // service asks for an iso item drop.
                var forceDropIsoItem = (boxType == BoxType.MasteryBox) && (i == cardCount - 1) && StarBoxStateService.ShouldDropIsoItem();
                // The character card allowance is checked per card from the remaining count. For
                // example, with a maximum of 1 and a character card on card 0, the count drops to
                // 0 and cards 1 and 2 may not drop one.
                var config = PickCard(boxType, i, canDropSeasonalItems, maxCharacterCardAmount > 0, forceDropIsoItem);
                result.Add(config);
                if (result[i].Reward.Type == RewardType.Charactercard)
                {
                    maxCharacterCardAmount--;
                }
            }
            return result;
        }

        StarBoxCardConfig PickCard(BoxType type, int card, bool canDropSeasonalItems, bool canDropCharacterCard, bool forceDropIsoItem)
        {
            StarBoxCardConfig pick = null;
            // Rolls repeat until the pick's reward is valid. Rejected rewards are replaced with
            // StarBoxCardConfig.Invalid to force another roll.
            do
            {
                var dropTable = StarBoxConfigService.GetStarBoxDropTableForCard(type, card);
                if (forceDropIsoItem)
                {
                    // The forced pick is the first iso entry of the table. The flag is cleared, so
                    // the forced attempt happens only once. If no iso entry exists, or the pick is
                    // later rejected, the next rolls are weighted random.
                    pick = dropTable.Keys.FirstOrDefault(config => config.Reward.Type == RewardType.Iso);
                    forceDropIsoItem = false;
                }
                if (pick == null || pick.Reward.IsInvalid())
                {
                    // Weighted random over the drop table's entries, using the table's values as
                    // weights.
                    pick = new WeightedRandom<StarBoxCardConfig>(dropTable).Next();
                }
                switch (pick.Reward.Type)
                {
                    case RewardType.Iso:
                        if (!canDropSeasonalItems)
                        {
                            pick = StarBoxCardConfig.Invalid;
                        }
                        break;
                    case RewardType.Charactercard:
                        if (!canDropCharacterCard)
                        {
                            pick = StarBoxCardConfig.Invalid;
                        }
                        break;
                    case RewardType.Next:
                        // Card is a local copy, so advancing it only changes which table any
                        // further roll in this loop reads. On the last card (index 2) it stays
                        // put.
                        if (card < CardCount - 1)
                        {
                            card++;
                        }
                        break;
                }
            } while (pick.Reward.IsInvalid());
            return pick;
        }

        static void PrepareTrackingParameters(BoxOutcome outcome, RewardController rewardController)
        {
            // Only currency and iso item rewards feed the tracking totals. Other reward types, and
            // currencies other than the three listed, add nothing.
            if (rewardController is CurrencyRewardController currencyController)
            {
                switch (currencyController.Type)
                {
                    case CurrencyType.Coins:
                        outcome.Coins += rewardController.Amount;
                        break;
                    case CurrencyType.Diamonds:
                        outcome.Diamonds += rewardController.Amount;
                        break;
                    case CurrencyType.Compasses:
                        outcome.Compasses += rewardController.Amount;
                        break;
                }
            }
            else if (rewardController is IsoItemRewardController isoItemController)
            {
                // One entry per unit, so an amount of 2 adds the same id twice.
                for (int i = 0; i < rewardController.Amount; i++)
                {
                    outcome.IsoItems.Add(rewardController.Id);
                }
            }
        }

        void ConsumeBoxes(BoxType type, StarBoxCard[] starBoxCards)
        {
            // Captured inside the save and used after it, so the shop preselection command runs
            // only once the save callback has finished.
            IsoItemConfig preselectedItem = null;
            // Claiming every card, consuming the box and updating the mastery counter are all done
            // in one save.
            GameStateService.Save(() =>
            {
                foreach (var card in starBoxCards)
                {
                    card.RewardController.Claim();
                }
                StarBoxStateService.Consume(type);
                if (boxType == BoxType.MasteryBox)
                {
                    // The counter increases on every mastery box opening and is reset below only
                    // when an iso item was drawn.
                    StarBoxStateService.IncreaseCounter();

                    // If several cards hold iso items, the last one is preselected.
                    var isoItemCard = starBoxCards.LastOrDefault(card => card.RewardController is IsoItemRewardController);
                    if (isoItemCard != null)
                    {
                        preselectedItem = (isoItemCard.RewardController as IsoItemRewardController).GetRewardConfig();
                        StarBoxStateService.ResetMasteryCounter();
                    }
                }
            });
            if (preselectedItem != null)
            {
                InjectionFactory.Create<SetShopPreselectedItemCommand>(preselectedItem).Execute();
            }
        }

        void Track(BoxOutcome outcome)
        {
            // The type value is Star only for BoxType.StarBox; any other box type is tracked as
            // Mastery.
            var parameters = new Dictionary<string, object>
            {
                { TrackingKeys.StarBox.IType, boxType == BoxType.StarBox ? TrackingValues.StarBox.Star : TrackingValues.StarBox.Mastery },
                { TrackingKeys.StarBox.UserAction, TrackingValues.StarBox.Open },
                { TrackingKeys.Purchase.E1, StarBoxStateService.GetAmount(BoxType.StarBox) },
                { TrackingKeys.Purchase.E2, StarBoxStateService.GetAmount(BoxType.MasteryBox) },
                { TrackingKeys.StarBox.Counter, StarBoxStateService.GetMasteryCounter() }
            };
            // Outcome values are added only when positive, so zero totals leave their keys out.
            outcome.AddParamsTo(parameters);
            TrackingService.Track(TrackingId.StarBox, parameters);
        }

        /// <summary>
        /// Accumulates the currency totals and iso item ids of one opening for the tracking event.
        /// </summary>
        class BoxOutcome
        {
            public int Coins;
            public int Diamonds;
            public int Compasses;
            public List<string> IsoItems = new List<string>();

            public void AddParamsTo(IDictionary<string, object> dict)
            {
                if (Coins > 0)
                {
                    dict.Add(TrackingKeys.StarBox.Coins, Coins);
                }
                if (Diamonds > 0)
                {
                    dict.Add(TrackingKeys.StarBox.Diamonds, Diamonds);
                }
                if (Compasses > 0)
                {
                    dict.Add(TrackingKeys.StarBox.Compasses, Compasses);
                }
                if (IsoItems.Count > 0)
                {
                    // Joins ids with commas, for example a, b, b into "a,b,b". The Count check
                    // matters because Aggregate without a seed throws on an empty sequence.
                    dict.Add(TrackingKeys.StarBox.IsoItem, IsoItems.Aggregate((a, b) => $"{a},{b}"));
                }
            }
        }
    }
}
