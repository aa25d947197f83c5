using System;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Tracking;

namespace Alsanor.Adv5.Services
{
    // if we EVER change the data format, we need to define a data migration for old game states.
    // Make sure you have a good story for what will happen to current save games. Discuss what
    // you want to do with both the design and producer.
    public class PersistenceStoreProxy
    {
        [Inject] public IScheduler Scheduler { protected get; set; }

        [Inject] public IFacebookService FacebookService { protected get; set; }

        /// <summary>
        /// The stored time removes any time-travel offset. For example, with CurrentDeltaTime 3600,
        /// LastModified is one hour before Scheduler.UtcNow. A null TimeTravelState counts as 0.
        /// </summary>
        protected virtual void UpdateMetaState(GameState gameState)
        {
            var timeTravelOffsetInSeconds = gameState.UserState.TimeTravelState == null
                ? 0
                : gameState.UserState.TimeTravelState.CurrentDeltaTime;

            gameState.MetaState.LastModified = Scheduler.UtcNow.AddSeconds(-timeTravelOffsetInSeconds);
            gameState.MetaState.AlsanorDeviceId = Tracking.Tracking.Id;
        }

        protected void UpdatePlatforms(GameState gameState)
        {
            string currentPlatform = CurrentPlatform();

            // Platforms only grows. Each platform is recorded once, and an unrecognised platform
            // (empty string) is never added.
            if (!string.IsNullOrEmpty(currentPlatform) && !gameState.MetaState.Platforms.Contains(currentPlatform))
            {
                gameState.MetaState.Platforms.Add(currentPlatform);
            }
        }

        /// <summary>
        /// Any runtime not listed here, including the editor, gives an empty string.
        /// </summary>
        private string CurrentPlatform()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return "google_play";
            }

            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                return "fb_canvas";
            }

            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                return "fb_gamesroom";
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return "ios";
            }

            return string.Empty;
        }
    }
}
