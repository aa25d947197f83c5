/*
 * Implements IAdjustService with the Adjust SDK: Init configures and starts the SDK, and Track and
 * TrackPurchase send events through it.
 */
using NLog;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class MobileAdjustService : IAdjustService
    {
        private readonly Log Log = Log.Logger<MobileAdjustService>();

        public MobileAdjustService()
        {

        }

        public void Init()
        {
            Log.Debug("init");

            string token = AppEnvironment.GetCurrent().AdjustAppToken;
            // Only the Production app environment reports to the Adjust production environment;
            // every other app environment uses Sandbox.
            com.adjust.sdk.AdjustEnvironment environment = AppEnvironment.GetCurrent() == AppEnvironment.Production ?
                com.adjust.sdk.AdjustEnvironment.Production : com.adjust.sdk.AdjustEnvironment.Sandbox;

            // Both parameters are added before Adjust.start. This way the device id is sent as
            // "mid" in callback and partner data from the first session on.
            com.adjust.sdk.Adjust.addSessionCallbackParameter("mid", Alsanor.DeviceInfo.DeviceId.uniqueIdentifier);
            com.adjust.sdk.Adjust.addSessionPartnerParameter("mid", Alsanor.DeviceInfo.DeviceId.uniqueIdentifier);
            

            // The true argument allows the Suppress log level set on the next line to take effect.
            com.adjust.sdk.AdjustConfig config = new com.adjust.sdk.AdjustConfig(token, environment, true);
            config.setLogLevel(com.adjust.sdk.AdjustLogLevel.Suppress);

            com.adjust.sdk.Adjust.start(config);
        }

        public void Track(string name)
        {
            Log.Debug("send event: {0}", name);

            // The name passed in is used as the Adjust event token.
            com.adjust.sdk.AdjustEvent eventAction = new com.adjust.sdk.AdjustEvent(name);
            com.adjust.sdk.Adjust.trackEvent(eventAction);
        }

        public void TrackPurchase(double amount, string currencyCode)
        {
            Log.Debug("send purchase event: {0}, currency: {1} {2}", AdjustEventConstants.Purchase, amount, currencyCode);

            // Purchases always use the Purchase event token, with the revenue amount and currency
            // code attached.
            com.adjust.sdk.AdjustEvent eventAction = new com.adjust.sdk.AdjustEvent(AdjustEventConstants.Purchase);
            eventAction.setRevenue(amount, currencyCode);
            com.adjust.sdk.Adjust.trackEvent(eventAction);
        }
    }
}
