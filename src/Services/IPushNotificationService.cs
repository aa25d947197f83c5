// Push notifications to other players (PushNotificationService).
using System;
using System.Collections.Generic;

namespace Alsanor.Adv5.Services
{
    public interface IPushNotificationService : IDisposable
    {
        Dictionary<string, object> TrackingParameters { get; }
        void Init();
        void Send(string receiverSbsUserId, string templateId);
        void Send(string receiverSbsUserId, string templateId, Dictionary<string, string> vars);
    }
}
