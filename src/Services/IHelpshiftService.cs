// Player support (FAQ and conversations; Helpshift/WebGL/Null variants) and its unread-message count.
using System;

namespace Alsanor.Adv5.Services
{
    public interface IHelpshiftService
    {
        event Action<int> OnDidReceiveNewNotification;
        void Init();
        void DisplayFAQ();
        void DisplaySingleFAQ(HelpshiftConstants.Question question);
        void DisplayConversation();
        void RequestNotificationCountUpdate();
    }
}
