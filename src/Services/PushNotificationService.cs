/*
 * Shared push notification logic: it creates the push client, registers the device token with the
 * current language and a fixed tag, sends template messages to other users, and collects launch
 * data from notifications for session tracking. Subclasses call Init first, then feed tokens in
 * through UpdateToken and notification payloads through UpdateNotificationTracking. Registration
 * happens only once a token is known, and it is repeated on each token or language change.
 */
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using Alsanor.Pushy;
using Alsanor.Pushy.Storage;
using Alsanor.Services;

namespace Alsanor.Adv5.Services
{
    public class PushNotificationService : IDisposable, IPushNotificationService
    {
        readonly NLog.Log Log = NLog.Log.Logger<PushNotificationService>();
        string pushToken;
        PushyService pushyService;
        /// <summary>
        /// This list holds the single tag sent with every registration.
        /// </summary>
        readonly string[] tags = {"visit_friends"};

        [Inject]
        public LocalisationService LocalisationService { private get; set; }
        
        [Inject]
        public VersionService VersionService { private get; set; }
        
        /// <summary>
        /// This is created in Init and fills with the launch source and notification id of received
        /// notifications.
        /// </summary>
        public Dictionary<string, object> TrackingParameters { get; private set; }
        
        public virtual void Init()
        {
            // This must run before Send, UpdateToken or UpdateLanguage, since all of them use the
            // client.
            pushyService = new PushyService(SBS.Networking, SBS.Authentication, new PlayerPrefsStorage());
            TrackingParameters = new Dictionary<string, object>();
        }
        
        public virtual void Dispose()
        {
        }
        
        public void UpdateLanguage()
        {
            // Re-registers the current token with the new language; it does nothing if no token
            // has arrived yet.
            Register();
        }

        public void Send(string receiverSbsUserId, string templateId)
        {
            Send(receiverSbsUserId, templateId, new Dictionary<string, string>());
        }

        public void Send(string receiverSbsUserId, string templateId, Dictionary<string, string> vars)
        {
            Log.Info("/pushy/send_message - receiver: {0}, template: {1}", receiverSbsUserId, templateId);
            // The returned value is not used here, so the caller gets no result or error from the
            // send.
            pushyService.Send(receiverSbsUserId, templateId, vars, 10);
        }
        
        protected void UpdateToken(string token)
        {
            pushToken = token;
            Register();
        }

        protected void UpdateNotificationTracking(Dictionary<string, object> dictionary)
        {
            // Only these two keys are copied; other payload entries are ignored, and a missing key
            // is skipped.
            AddNotificationTracking(dictionary, TrackingKeys.SessionStart.LaunchSource);
            AddNotificationTracking(dictionary, TrackingKeys.SessionStart.NotificationId);
        }

        private void AddNotificationTracking(Dictionary<string, object> dictionary, string key)
        {
            object value;
            if (dictionary.TryGetValue(key, out value))
            {
                TrackingParameters.SafeAdd(key, value);
            }
        }
        
        private void Register()
        {
            if (pushToken.IsNullOrEmpty())
            {
                return;
            }

            var language = LocalisationService.CurrentLanguage.ToPushyCode();
            
            Log.Info("/pushy/register - token: {0}, language: {1}, tags: {2}", pushToken, language, String.Join(",", tags));
            
            // The first attempt passes 3, and only if its result is not a success is a second
            // attempt made with 8. StartAndCatch runs the chain without a caller waiting on it.
            pushyService.Register(pushToken, language, tags, 3)
                .ContinueWith(result => result.IsSuccess ? Coroutines.Coroutines.Empty() : pushyService.Register(pushToken, language, tags, 8))
                .StartAndCatch();
        }
    }
}
