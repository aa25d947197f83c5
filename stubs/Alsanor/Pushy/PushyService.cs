// Replacement for the maker's Alsanor.Pushy (push notifications through the maker's push server): a registration
// is kept in the device's storage (PlayerPrefs) for the signed-in SBS user; a sent message is delivered when sent to
// the receiver's pushes, a JSON file under <data folder>/pushy/<user id>.json (as the message queue keeps its queues),
// and logged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Alsanor.Pushy.Storage;
using Alsanor.Services.Authentication;
using Alsanor.Services.Core.Network;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.StandIn;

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

        // Sends at once (the result comes on the next frame); fails while no SBS user is signed in.
        public IEnumerator<PushyResult> Send(string receiverUserId, string templateId, Dictionary<string, string> vars,
            int timeoutInSeconds)
        {
            var sender = authentication.GetUserContext();
            if (sender == null) return Result(new PushyResult { Error = "not authenticated with SBS" });
            var path = Path.Combine(Folders.Persistent, "pushy", receiverUserId + ".json");
            var pushes = File.Exists(path) ? JArray.Parse(File.ReadAllText(path)) : new JArray();
            pushes.Add(JObject.FromObject(new { SenderUserId = sender.user_id, TemplateId = templateId, Vars = vars, SentAt = DateTime.UtcNow }));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, pushes.ToString());
            Console.WriteLine("[Pushy] message {0} from {1} to {2}", templateId, sender.user_id, receiverUserId);
            return Result(new PushyResult { IsSuccess = true });
        }

        private static IEnumerator<PushyResult> Result(PushyResult result)
        {
            yield return null;
            yield return result;
        }
    }
}
