// Stand-in for the Adjust SDK (com.adjust.sdk): nothing is sent to Adjust; the session parameters and tracked
// events are kept in lists and logged to the console.
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
        Production
    }

    public enum AdjustLogLevel
    {
        Verbose,
        Debug,
        Info,
        Warn,
        Error,
        Assert,
        Suppress
    }

    public class AdjustConfig
    {
        public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel)
        {
            AppToken = appToken;
            Environment = environment;
        }

        public string AppToken { get; private set; }
        public AdjustEnvironment Environment { get; private set; }
        public AdjustLogLevel LogLevel { get; private set; } = AdjustLogLevel.Info;

        public void setLogLevel(AdjustLogLevel logLevel)
        {
            LogLevel = logLevel;
        }
    }

    public class AdjustEvent
    {
        public AdjustEvent(string eventToken)
        {
            EventToken = eventToken;
        }

        public string EventToken { get; private set; }
        public double? Revenue { get; private set; }
        public string Currency { get; private set; }

        public void setRevenue(double amount, string currency)
        {
            Revenue = amount;
            Currency = currency;
        }
    }

    public static class Adjust
    {
        public static AdjustConfig Config { get; private set; }
        public static List<AdjustEvent> Events { get; } = new List<AdjustEvent>();
        public static Dictionary<string, string> SessionCallbackParameters { get; } = new Dictionary<string, string>();
        public static Dictionary<string, string> SessionPartnerParameters { get; } = new Dictionary<string, string>();

        public static void start(AdjustConfig config)
        {
            Config = config;
            UnityEngine.Debug.Log("Adjust (stand-in): started in " + config.Environment);
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            Events.Add(adjustEvent);
            var revenue = adjustEvent.Revenue.HasValue ? string.Format(" ({0} {1})", adjustEvent.Revenue, adjustEvent.Currency) : "";
            UnityEngine.Debug.Log("Adjust (stand-in): event " + adjustEvent.EventToken + revenue);
        }

        public static void addSessionCallbackParameter(string key, string value)
        {
            SessionCallbackParameters[key] = value;
        }

        public static void addSessionPartnerParameter(string key, string value)
        {
            SessionPartnerParameters[key] = value;
        }
    }
}
