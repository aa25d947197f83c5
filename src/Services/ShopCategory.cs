// Shop tabs of the island shop (ShopCategoryConverter reads them from config).
namespace Alsanor.Adv5.Services
{
    public enum ShopCategory
    {
        None,
        Instant,
        Decoration,
        Building,
        Seasonal
    }
}
