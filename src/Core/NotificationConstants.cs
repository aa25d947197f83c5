/*
 * Static read-only settings for notifications: delays and time windows in the units their names
 * state, key names and localisation text ids. They are static readonly fields rather than const,
 * so callers read them at run time from this class.
 */
namespace Alsanor.Adv5.Core
{
    public static class NotificationConstants
    {
        public static readonly string FirebaseCloudMessagingSenderId = "YOUR_FCM_SENDER_ID";
        /// <summary>
        /// Seconds, unlike the minute and hour values below.
        /// </summary>
        public static readonly int MinNotificationTimeInSeconds = 30;
        public static readonly int AndroidApiLevelSupportingEmoji = 23;
        public static readonly string NotificationsTestEnabledKey = "notifications.test.enabled";
        public static readonly string NotificationTypeKey = "type";

        /// <summary>
        /// Stored as a fraction: 0.9.
        /// </summary>
        public static readonly float MinEnergyInPercent = 0.9f;
        public static readonly int MinEnergyRefillNotificationTimeInMinutes = 100; // 1h 40min
        public static readonly int MaxEnergyRefillNotificationTimeInMinutes = 300; // 5h
        public static readonly string IsoItemKey = "iso_id";

        public static readonly int MinUpgradeTimeInMinutes = 30;
        public static readonly int QuitFunnelNotificationTimeInMinutes = 150; // 2h 30min
        public static readonly int CollectCoinsNotificationTimeInMinutes = 180; // 3h
        public static readonly int OneDayRetentionNotificationTimeInMinutes = 1380; // 23h
        public static readonly int ThreeDayRetentionNotificationTimeInMinutes = 4320; // 3d

        public static readonly float LandmarkNotificationTimeOffsetInHours = 3; // min 3h
        /// <summary>
        /// Both texts hold one {0} format item, e.g. formatting with 12 gives
        /// "notification.local.renovate.12".
        /// </summary>
        public static readonly string LandmarkNotificationText = "notification.local.renovate.{0}";
        public static readonly string LandmarkNotificationTitleText = "notification.local.renovate.{0}.title";

        public static readonly float MinShrubShopNotificationTimeInHours = 4; // min 4h
    }
}
