/*
 * Turns new visit-friends queue messages into items on the player's island. It reads messages
 * newer than the saved queue timestamp. For each message it looks up the item config and finds
 * free grid space near the sent position. Inside a game state save it then creates and places the
 * item, records the sender as a visitor and advances the timestamp. Unknown config ids are skipped
 * but still advance the timestamp, while running out of space stops the whole batch.
 */
using System.Collections;
using System.Collections.Generic;
using NLog;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Coroutines;
using Alsanor.MessageQueue;

namespace Alsanor.Adv5.Services
{
    public class VisitFriendsMessageExecutionCommand : ICommandAsync
    {
        private readonly Log Log = NLog.Log.Logger<VisitFriendsMessageExecutionCommand>();
        
        [Inject]
        public MessageQueueService MessageQueueService { private get; set; }
        
        [Inject]
        public IsoItemConfigService IsoItemConfigService { private get; set; }
        
        [Inject]
        public IsoItemStateService IsoItemStateService { private get; set; }
        
        [Inject]
        public IGameStateService GameStateService { private get; set; }
        
        [Inject]
        public GridMap GridMap { private get; set; }
        
        [Inject]
        public VisitFriendsStateService VisitFriendsStateService { private get; set; }
        
        public IEnumerator Execute() {
            // A failed read yields an empty array, so ParseMessages then does nothing.
            return MessageQueueService.ReadLatest<VisitFriendMessageContent>("visit_friends")
                .ContinueWith(msg => ParseMessages(msg));
        }

        private void ParseMessages(IEnumerable<Message< VisitFriendMessageContent >> messages)
        {
            foreach (var localMessage in messages)
            {
                var shrubConfigResult = IsoItemConfigService.GetConfig(localMessage.Content.Id);

                if (shrubConfigResult.HasNothing)
                {
                    Log.Info("Iso item config not found for id: " + localMessage.Content.Id);
                    // Advancing the timestamp here keeps the read position moving past a message
                    // whose item can't be created.
                    GameStateService.Save(() => MessageQueueService.SaveTimeStamp("visit_friends", localMessage.TimestampInMicroSeconds));
                    continue;
                }

                // The search starts at the message's X, Y, asks for room of the config's size, and
                // passes 20 as the last argument.
                var validatedPosResult = GridMap.FindFreeSpace(new IntVector(localMessage.Content.X, localMessage.Content.Y), shrubConfigResult.Value.Size, 20);

                if (validatedPosResult.HasNothing)
                {
                    Log.Info("No free space on island!");
                    // This returns rather than continues, so this message and any after it are
                    // left unhandled and the timestamp stays at the last message handled.
                    return;
                }

                GameStateService.Save(() =>
                {
                    // Item creation, grid placement, visitor recording and the timestamp update
                    // all run inside the same Save callback.
                    var shrubState = IsoItemStateHelper.CreateIsoItemFromConfig(shrubConfigResult.Value, validatedPosResult.Value, IsoItemConfigService);
                    // A received item always starts at level 1, flagged as received this session
                    // and tagged with the sender.
                    shrubState.Level = 1;
                    shrubState.ReceivedThisSession = true;
                    shrubState.SenderId = localMessage.SenderUserId;
                        
                    IsoItemStateService.Add(shrubState);
                    GridMap.Place(shrubState);

                    VisitFriendsStateService.RecordIslandVisitor(localMessage.SenderUserId);
                    MessageQueueService.SaveTimeStamp("visit_friends", localMessage.TimestampInMicroSeconds);
                });
            }
            
        }
    }
}
