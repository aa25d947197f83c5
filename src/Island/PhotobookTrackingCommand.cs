/*
 * Sends one photobook tracking event under the given caller id. It carries the user action, the
 * number of unfinished puzzles, and the photo id as subtype only when one is set.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using System.Collections.Generic;

namespace Alsanor.Adv5.Island
{
    public class PhotobookTrackingCommand : ICommand
    {
        string callerId;
        string userAction;
        string photoId = string.Empty;

        [Inject]
        public ITrackingService TrackingService { protected get; set; }

        [Inject]
        public PhotobookStateService PhotobookStateService { private get; set; }

        public PhotobookTrackingCommand(string callerId, string userAction)
        {
            this.callerId = callerId;
            this.userAction = userAction;
        }

        /// <summary>
        /// A two-argument call binds to the constructor above, because C# prefers the overload that
        /// needs no default arguments, so photoId keeps its empty initial value.
        /// </summary>
        public PhotobookTrackingCommand(string callerId, string userAction, string photoId = "")
        {
            this.callerId = callerId;
            this.userAction = userAction;
            this.photoId = photoId;
        }

        public void Execute()
        {
            var parameters = new Dictionary<string, object>
            {
                { TrackingKeys.StarBox.UserAction, userAction },
                { TrackingKeys.Purchase.E1, PhotobookStateService.UnfinishedPuzzles }
            };
            // A null or empty photo id leaves the subtype key out of the event.
            if (!photoId.IsNullOrEmpty())
            {
                parameters.Add(TrackingKeys.Subtype1, photoId);
            }
            TrackingService.Track(callerId, parameters);
        }
    }
}
