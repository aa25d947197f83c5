// Store tabs of the in-app store (StoreCategoryConverter reads them from config).
namespace Alsanor.Adv5.Services
{
    public enum StoreCategory
    {
        None,
        Coins,
        Diamonds,
        Sales,
        Starbox
    }
}
