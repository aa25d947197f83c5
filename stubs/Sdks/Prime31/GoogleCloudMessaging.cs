// Stand-in for Prime31's Google Cloud Messaging plugin (Prime31.GoogleCloudMessaging, GoogleCloudMessagingManager):
// there is no push service here, so a registration fails (on the next frame) and no notification ever arrives.
using System;
using System.Collections.Generic;
using SdkStandIn;

namespace Prime31
{
    public static class GoogleCloudMessaging
    {
        public static void register(string gcmSenderId)
        {
            NextFrame.Post(() => GoogleCloudMessagingManager.RaiseRegistrationFailed("no push service here"));
        }
    }

    public static class GoogleCloudMessagingManager
    {
        public static event Action<string> registrationSucceededEvent;
        public static event Action<string> registrationFailedEvent;
        public static event Action<Dictionary<string, object>> notificationReceivedEvent;

        internal static void RaiseRegistrationFailed(string error)
        {
            registrationFailedEvent?.Invoke(error);
        }
    }
}
