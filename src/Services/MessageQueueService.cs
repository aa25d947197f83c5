/*
 * Wraps the message queue client with one retry and per-queue read positions. Push and ReadLatest
 * each try once, retry once with a larger final argument, then give up quietly. ReadLatest starts
 * after the timestamp held in the MessageQueueState, and SaveTimeStamp only moves that timestamp
 * forward. Init must be called before Push or ReadLatest, because it creates the client.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;
using Alsanor.MessageQueue;
using Alsanor.MessageQueue.Models;
using Alsanor.Services;

namespace Alsanor.Adv5.Services
{
    public class MessageQueueService
    {
        MessageQueueState messageQueueState = new MessageQueueState();
        Alsanor.MessageQueue.MessageQueueService service;
        readonly NLog.Log Log = NLog.Log.Logger<MessageQueueService>();
        
        public MessageQueueService()
        {
            
        }

        public void Init(MessageQueueState messageQueueState)
        {
            // This replaces the default empty state, so read positions come from, and are saved
            // into, the state the caller supplies.
            this.messageQueueState = messageQueueState;
            service = new Alsanor.MessageQueue.MessageQueueService(SBS.Networking, SBS.Authentication);
        }

        public IEnumerator Push<T>(string userId, string queue, T content) {
            // The first attempt passes 5; if it throws, one retry passes 10. A failure of the
            // retry is swallowed, so the returned enumerator completes without telling whether the
            // push went through.
            return service.Push(userId, queue, content, 5)
                .Catch(exception => service.Push(userId, queue, content, 10))
                .Catch(exception => { });
        }

        public IEnumerator<Message<T>[]> ReadLatest<T>(string queue) {
            var timestamp = GetLatestTimestampFor(queue);
            return service.Read<T>(queue, timestamp, 5)
                .Catch(exception => service.Read<T>(queue, timestamp, 10))
                .Catch(exception =>
                {
                    Log.Warn("could not fetch message queue: {0}", queue);
                    // An empty array means callers see no messages rather than an error.
                    return new Message<T>[0];
                });
        }

        long GetLatestTimestampFor(string queue) {
            long timestamp;
            // A queue with no saved timestamp reads from 0.
            return messageQueueState.Queue.TryGetValue(queue, out timestamp) ? timestamp : 0;
        }

        public void SaveTimeStamp(string queue, long timestamp)
        {
            // This keeps the maximum: with 100 stored, saving 90 is ignored and 120 replaces it,
            // so out-of-order saves can't move the read position back.
            if (GetLatestTimestampFor(queue) < timestamp)
            {
                messageQueueState.Queue[queue] = timestamp;
            }
        }
    }
}
