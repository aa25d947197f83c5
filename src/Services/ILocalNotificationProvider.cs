// Supplies the local notifications of one kind that LocalNotificationService schedules.
using System.Collections.Generic;

namespace Alsanor.Adv5.Services
{
    public interface ILocalNotificationProvider
    {
        List<LocalNotificationRequest> GetNotificationData();
    }
}
