/*
 * Converts a cost into a DooberResource of the matching resource type, either as is or with its
 * amount negated.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public static class CostConfigExtensions
    {
        public static DooberResource ToDooberResource(this CostConfig costConfig)
        {
            ResourceType resourceType = costConfig.CurrencyType.ToResourceType();
            return new DooberResource {Type = resourceType, Amount = costConfig.Amount};
        }

        public static DooberResource ToDooberResourceNegated(this CostConfig costConfig)
        {
            // The struct arrives as a copy, so negating it here leaves the caller's cost
            // unchanged; 5 coins becomes a -5 coin resource.
            costConfig.Amount = costConfig.Amount * -1;
            return costConfig.ToDooberResource();
        }
    }
}
