// Replacement for the maker's Alsanor.Pushy (push notifications through the maker's push server): a registration
// is kept in the device's storage (PlayerPrefs) for the signed-in SBS user; there is no push server here, so a sent
// message fails and reaches no one.
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanor.Pushy.Storage;
using Alsanor.Services.Authentication;
using Alsanor.Services.Core.Network;
using Newtonsoft.Json;

namespace Alsanor.Pushy.Storage
{
    public class PlayerPrefsStorage
    {
        private const string Key = "pushy_registration";

        public void Save(string value)
        {
            UnityEngine.PlayerPrefs.SetString(Key, value);
            UnityEngine.PlayerPrefs.Save();
        }
    }
}

namespace Alsanor.Pushy
{
    public class PushyResult
    {
        public bool IsSuccess;
        public string Error;
    }

    public class PushyService
    {
        private readonly SbsAuthentication authentication;
        private readonly PlayerPrefsStorage storage;

        public PushyService(ISbsNetworking networking, SbsAuthentication authentication, PlayerPrefsStorage storage)
        {
            this.authentication = authentication;
            this.storage = storage;
        }

        // Completes on the next frame; fails (IsSuccess false) while no SBS user is signed in.
        public IEnumerator<PushyResult> Register(string token, string language, string[] tags, int timeoutInSeconds)
        {
            yield return null;
            var user = authentication.GetUserContext();
            if (user == null)
            {
                yield return new PushyResult { Error = "not authenticated with SBS" };
                yield break;
            }

            storage.Save(JsonConvert.SerializeObject(new { user.user_id, token, language, tags }));
            yield return new PushyResult { IsSuccess = true };
        }

        public IEnumerator<PushyResult> Send(string receiverUserId, string templateId, Dictionary<string, string> vars,
            int timeoutInSeconds)
        {
            yield return null;
            Console.WriteLine("[Pushy] no push service here: message {0} to {1} not sent", templateId, receiverUserId);
            yield return new PushyResult { Error = "no push service here" };
        }
    }
}
