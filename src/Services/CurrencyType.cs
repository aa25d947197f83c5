// The game's reward and currency kinds; config documents name them in lower case
// (CurrencyTypeExtensions.AsString, RewardTypeConverter and RewardConfig parse them back in title case).
namespace Alsanor.Adv5.Services
{
    public enum CurrencyType
    {
        None,
        Coins,
        Diamonds,
        Compasses
    }

    public enum RewardType
    {
        Invalid,
        Currency,
        Energy,
        Energyrefill,
        Iso,
        Material,
        Charactercard,
        Starbox,
        Next
    }

    // Ordered from most common to rarest (SceneChestPicker sorts chests by it).
    public enum Rarity
    {
        None,
        Common,
        Uncommon,
        Rare,
        Epic,
        Legendary
    }
}
