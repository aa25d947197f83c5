// Attribution tracking (Mobile/Null variants).
namespace Alsanor.Adv5.Services
{
    public interface IAdjustService
    {
        void Init();
        void Track(string name);
        void TrackPurchase(double amount, string currencyCode);
    }
}
