/*
 * Finds the id of a product's first Iso reward, or null when it has none.
 */
using System.Linq;

namespace Alsanor.Adv5.Services
{
    public static class StoreProductConfigExtensions
    {
        public static string GetIsoItemRewardId(this StoreProductConfig config)
        {
            return config.Rewards
                .Where(reward => reward.Type == RewardType.Iso)
                .Select(reward => reward.Id)
                .FirstOrDefault();
        }
    }
}
