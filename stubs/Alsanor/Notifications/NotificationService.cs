// Replacement for the maker's Alsanor.Notifications (local notifications): the device's scheduled notifications are
// kept in the data folder (notifications.json) and logged as they are scheduled and cancelled; nothing is shown, so
// none is ever delivered and the app is never launched from one.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine.StandIn;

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
        public static List<NotificationSettings> Scheduled
        {
            get { return File.Exists(Kept) ? JsonConvert.DeserializeObject<List<NotificationSettings>>(File.ReadAllText(Kept)) : new List<NotificationSettings>(); }
        }

        private static string Kept
        {
            get { return Path.Combine(Folders.Persistent, "notifications.json"); }
        }

        public static void Schedule(NotificationSettings settings)
        {
            var scheduled = Scheduled;
            scheduled.Add(settings);
            File.WriteAllText(Kept, JsonConvert.SerializeObject(scheduled, Formatting.Indented));
            Console.WriteLine("[Notifications] scheduled #{0} at {1:u}: {2}", settings.Id, settings.FireDate, settings.Body);
        }

        public static void CancelAll()
        {
            Console.WriteLine("[Notifications] cancelled all ({0} scheduled)", Scheduled.Count);
            File.Delete(Kept);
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
