// Kinds of local notifications; providers store the name in the notification, LocalNotificationResponse parses it back.
namespace Alsanor.Adv5.Services
{
    public enum LocalNotificationType
    {
        None,
        EnergyRefill,
        Landmark,
        UpgradeFinished,
        VisitFriend,
        NewChapterAvailable
    }
}
