/*
 * Pairs a card's rarity with the reward controller it reveals.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class StarBoxCard
    {
        public Rarity Rarity;
        public RewardController RewardController;
    }
}
