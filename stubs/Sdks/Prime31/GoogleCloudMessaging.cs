// Stand-in for Prime31's Google Cloud Messaging plugin (Prime31.GoogleCloudMessaging, GoogleCloudMessagingManager):
// a registration gives the device a token made from its user (the signed-in SBS user; none signed in: it fails), on
// the next frame; no notification ever arrives on the device.
using System;
using System.Collections.Generic;
using SdkStandIn;

namespace Prime31
{
    public static class GoogleCloudMessaging
    {
        public static void register(string gcmSenderId)
        {
            NextFrame.Post(() =>
            {
                var user = Alsanor.Services.SBS.Authentication.GetUserContext();
                if (user == null || string.IsNullOrEmpty(user.user_id)) GoogleCloudMessagingManager.RaiseRegistrationFailed("no user on this device");
                else GoogleCloudMessagingManager.RaiseRegistrationSucceeded("local-gcm-token-" + user.user_id);
            });
        }
    }

    public static class GoogleCloudMessagingManager
    {
        public static event Action<string> registrationSucceededEvent;
        public static event Action<string> registrationFailedEvent;
        public static event Action<Dictionary<string, object>> notificationReceivedEvent;

        internal static void RaiseRegistrationSucceeded(string token)
        {
            registrationSucceededEvent?.Invoke(token);
        }

        internal static void RaiseRegistrationFailed(string error)
        {
            registrationFailedEvent?.Invoke(error);
        }
    }
}
