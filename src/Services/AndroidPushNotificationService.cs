/*
 * Android side of push notifications: Init runs the shared setup, asks Google Cloud Messaging for
 * a registration token with the sender id, and starts listening for incoming notifications. The
 * token event is handled once and passed to the base class on the main thread. Notification
 * payloads go to the base class for session tracking.
 */
using System.Collections.Generic;
using Prime31;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class AndroidPushNotificationService : PushNotificationService
    {
        public override void Init()
        {
            // This must come first, because it creates the push client that UpdateToken's
            // registration uses.
            base.Init();
            GoogleCloudMessagingManager.registrationSucceededEvent += OnRegistrationSucceeded;
            GoogleCloudMessaging.register(NotificationConstants.FirebaseCloudMessagingSenderId);
            FetchStartNotification();
        }

        public override void Dispose()
        {
            GoogleCloudMessagingManager.registrationSucceededEvent -= OnRegistrationSucceeded;
            base.Dispose();
        }
        
        private void OnRegistrationSucceeded(string token)
        {
            // Unsubscribing on the first token makes this handler one-shot, so later registration
            // events don't re-register.
            GoogleCloudMessagingManager.registrationSucceededEvent -= OnRegistrationSucceeded;
            // UpdateToken is run through the scheduler on the main thread, where it starts the
            // registration coroutine.
            Scheduler.ExecuteOnMainThread(() => UpdateToken(token));
        }

        private void FetchStartNotification()
        {
            GoogleCloudMessagingManager.notificationReceivedEvent -= OnNotificationReceived;
            // Removing the handler before adding it keeps it subscribed at most once, even if this
            // is called again.
            GoogleCloudMessagingManager.notificationReceivedEvent += OnNotificationReceived;
        }

        private void OnNotificationReceived(Dictionary<string, object> dictionary)
        {
            UpdateNotificationTracking(dictionary);
        }
    }
}
