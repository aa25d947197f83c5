/*
 * An IAdjustService that sends nothing. Each method only writes a debug log, so callers can use
 * the same interface without any events being sent.
 */
using NLog;

namespace Alsanor.Adv5.Services
{
    public class NullAdjustService : IAdjustService
    {
        private readonly Log Log = Log.Logger<NullAdjustService>();

        public NullAdjustService()
        {

        }

        public void Init()
        {
            Log.Debug("init");
        }

        public void Track(string name)
        {
            Log.Debug("track {0}", name);
        }

        public void TrackPurchase(double amount, string currencyCode)
        {
            Log.Debug("send purchase event: {0}, currency: {1} {2}", AdjustEventConstants.Purchase, amount, currencyCode);
        }
    }
}
