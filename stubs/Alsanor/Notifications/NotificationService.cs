// Replacement for the maker's Alsanor.Notifications (local notifications): scheduled notifications are kept in a
// list and logged; nothing is shown, so none is ever delivered and the app is never launched from one.
using System;
using System.Collections.Generic;

namespace Alsanor.Notifications
{
    public class NotificationSettings
    {
        public int Id;
        public string Body;
        public DateTime FireDate;
        public string UserInfo;
        public AndroidSpecificSettings AndroidSettings;
        public IOSSpecificSettings IOSSettings;

        public class AndroidSpecificSettings
        {
            public string Title;
            public string TickerText;
        }

        public class IOSSpecificSettings
        {
            public int BadgeCount;
            public string AlertAction;
            public bool HasAction;
        }
    }

    public static class NotificationService
    {
        public static readonly List<NotificationSettings> Scheduled = new List<NotificationSettings>();

        public static void Schedule(NotificationSettings settings)
        {
            Scheduled.Add(settings);
            Console.WriteLine("[Notifications] scheduled #{0} at {1:u}: {2}", settings.Id, settings.FireDate, settings.Body);
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
        }

        // Removes the delivered notifications from the notification center: none are delivered here.
        public static void ClearAll()
        {
        }

        public static bool CheckForLaunchFromNotification(out string userInfo)
        {
            userInfo = null;
            return false;
        }
    }
}
