// Replacement for the maker's Alsanor.MessageQueue (messages between users through the maker's server): each user's
// queues are JSON files under <data folder>/messagequeue/<user id>/<queue>.json, so one local user can push a
// message to another; reading gives the signed-in user's messages newer than a timestamp.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsanor.MessageQueue.Models;
using Alsanor.Services.Authentication;
using Alsanor.Services.Core.Network;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.StandIn;

namespace Alsanor.MessageQueue.Models
{
    // A message as it is stored in a queue file.
    public class StoredMessage
    {
        public string SenderUserId;
        public long TimestampInMicroSeconds;
        public JToken Content;
    }
}

namespace Alsanor.MessageQueue
{
    public class Message<T>
    {
        public string SenderUserId;
        public long TimestampInMicroSeconds;
        public T Content;
    }

    public class MessageQueueService
    {
        private readonly SbsAuthentication authentication;

        public MessageQueueService(ISbsNetworking networking, SbsAuthentication authentication)
        {
            this.authentication = authentication;
        }

        // Completes on the next frame; fails while no SBS user is signed in.
        public IEnumerator Push<T>(string userId, string queue, T content, int timeoutInSeconds)
        {
            yield return null;
            var sender = SignedInUser();
            var messages = Load(userId, queue);
            var now = (DateTime.UtcNow - DateTime.UnixEpoch).Ticks / 10;
            var last = messages.Count == 0 ? 0 : messages[messages.Count - 1].TimestampInMicroSeconds;
            messages.Add(new StoredMessage
            {
                SenderUserId = sender,
                TimestampInMicroSeconds = Math.Max(now, last + 1),
                Content = JToken.FromObject(content)
            });
            var path = QueuePath(userId, queue);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(messages));
        }

        public IEnumerator<Message<T>[]> Read<T>(string queue, long afterTimestampInMicroSeconds, int timeoutInSeconds)
        {
            yield return null;
            yield return Load(SignedInUser(), queue)
                .Where(message => message.TimestampInMicroSeconds > afterTimestampInMicroSeconds)
                .Select(message => new Message<T>
                {
                    SenderUserId = message.SenderUserId,
                    TimestampInMicroSeconds = message.TimestampInMicroSeconds,
                    Content = message.Content.ToObject<T>()
                })
                .ToArray();
        }

        private string SignedInUser()
        {
            var user = authentication.GetUserContext();
            if (user == null || string.IsNullOrEmpty(user.user_id))
            {
                throw new InvalidOperationException("not authenticated with SBS");
            }

            return user.user_id;
        }

        private static List<StoredMessage> Load(string userId, string queue)
        {
            var path = QueuePath(userId, queue);
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<List<StoredMessage>>(File.ReadAllText(path))
                : new List<StoredMessage>();
        }

        private static string QueuePath(string userId, string queue)
        {
            return Path.Combine(Folders.Persistent, "messagequeue", userId, queue + ".json");
        }
    }
}
