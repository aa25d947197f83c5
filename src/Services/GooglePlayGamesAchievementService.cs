/*
 * Connects the game to Google Play Games achievements. Init activates the platform and fills two
 * registries, keyed by achievement type, with injected achievement objects. Each update looks an
 * achievement up by type, reads its id and progress and reports it, but only while the local user
 * is authenticated. Plain achievements report a percentage through Social.ReportProgress, and
 * incremental ones report an integer step count through SetStepsAtLeast. Authentication and
 * sign-out record the connection in SocialStateService and then force a game-state save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
    public class GooglePlayGamesAchievementService : IAchievementService
    {
        private readonly NLog.Log Log = NLog.Log.Logger<GooglePlayGamesAchievementService>();
        
        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public SocialStateService SocialStateService { private get; set; }
        
        [Inject]
        public IGameStateService GameStateService { private get; set; }

        /// <summary>
        /// Filled by InitAchievements and keyed by concrete type so the generic update methods can
        /// find an entry; a type not registered here is skipped without a report.
        /// </summary>
        private readonly Dictionary<Type, IAchievement> achievements = new Dictionary<Type, IAchievement>();
        private readonly Dictionary<Type, IIncrementalAchievement> incrementalAchievements =
            new Dictionary<Type, IIncrementalAchievement>();

        /// <summary>
        /// Must run only once: a second call throws from Dictionary.Add on the types that are
        /// already registered, and updates find nothing before the first call.
        /// </summary>
        public void Init()
        {
            Log.Info("Init GooglePlayGamesAchievementService");
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();
            InitAchievements();
        }

        public IEnumerator Authenticate()
        {
            Log.Info("Start GPGS authentication");
            // The platform callback completes the future with its success flag, which Await then
            // yields to HandleAuthenticationResult.
            var future = new WaitForCompletion<bool>();
            UnityEngine.Social.localUser.Authenticate(future.Complete);
            return future.Await()
                .ContinueWith(result =>
                {
                    HandleAuthenticationResult(result);
                });
        }

        public bool IsAuthenticated()
        {
            return UnityEngine.Social.localUser.authenticated;
        }

        public void SignOut()
        {
            PlayGamesPlatform.Instance.SignOut();
            // Disconnect is applied through GameStateService.Save and then pushed out by
            // ForceSaveGameState, the same order used after authentication.
            GameStateService.Save(() => SocialStateService.GooglePlayGamesStateService.Disconnect());
            GameStateService.ForceSaveGameState();
        }

        public void UpdateAchievement<T>() where T : IAchievement
        {
            // Without an authenticated user the method returns without reporting and keeps nothing
            // for a later call.
            if (!IsAuthenticated()) return;

            if (achievements.TryGetValue(typeof(T), out var achievement))
            {
                UpdateAchievement(achievement);
            }
        }

        public void UpdateIncrementalAchievement<T>() where T : IIncrementalAchievement
        {
            if (!IsAuthenticated()) return;
            
            if (incrementalAchievements.TryGetValue(typeof(T), out var achievement))
            {
                UpdateIncrementalAchievement(achievement);
            }
        }

        public void UpdateAllAchievements()
        {
            if (!IsAuthenticated()) return;

            // Reports every registered achievement in both registries, in dictionary enumeration
            // order.
            foreach (IAchievement achievement in achievements.Values)
            {
                UpdateAchievement(achievement);
            }

            foreach (IIncrementalAchievement incrementalAchievement in incrementalAchievements.Values)
            {
                UpdateIncrementalAchievement(incrementalAchievement);
            }
        }

        public void ShowAchievements()
        {
            if (!IsAuthenticated()) return;

            UnityEngine.Social.ShowAchievementsUI();
        }

        /// <summary>
        /// Registers two plain and four incremental achievements; each is created through
        /// InjectionFactory so its injected state services are set.
        /// </summary>
        private void InitAchievements()
        {
            AddAchievement<ChapterAchievement>();
            AddAchievement<SeasonalAchievement>();
            AddIncrementalAchievement<StarAchievement>();
            AddIncrementalAchievement<PhotoAchievement>();
            AddIncrementalAchievement<LevelAchievement>();
            AddIncrementalAchievement<BuildingAchievement>();
        }

        private void AddAchievement<T>() where T : IAchievement
        {
            achievements.Add(typeof(T), InjectionFactory.Create<T>());
        }

        private void AddIncrementalAchievement<T>() where T : IIncrementalAchievement
        {
            incrementalAchievements.Add(typeof(T), InjectionFactory.Create<T>());
        }

        private void HandleAuthenticationResult(bool result)
        {
            Log.Info("GPGS authentication success: {0}", result);
            // Connects on success and disconnects on failure, so the stored state always matches
            // the latest authentication attempt.
            GameStateService.Save(() =>
            {
                if (result)
                    SocialStateService.GooglePlayGamesStateService.Connect();
                else
                    SocialStateService.GooglePlayGamesStateService.Disconnect();
            });
            GameStateService.ForceSaveGameState();
        }

        private void UpdateAchievement(IAchievement achievement)
        {
            string id = achievement.GetId();
            float progress = achievement.GetProgress();
            // Progress is a float percentage, e.g. 0 or 100 from ChapterAchievement; the callback
            // only logs whether the report succeeded.
            UnityEngine.Social.ReportProgress(id, progress, success =>
            {
                Log.Info("Report achievement progress for '{0}:{1}'({2}): {3}",
                    achievement, id, progress, success);
            });
        }
        
        private void UpdateIncrementalAchievement(IIncrementalAchievement achievement)
        {
            string id = achievement.GetId();
            int progress = achievement.GetProgress();
            // SetStepsAtLeast takes an absolute step count, so reporting the same total again adds
            // no steps, e.g. 12 stars reported twice stays at 12.
            PlayGamesPlatform.Instance.SetStepsAtLeast(id, progress, success =>
            {
                Log.Info("Report incremental achievement progress for '{0}:{1}'({2}): {3}",
                    achievement, id, progress, success);
            });
        }
    }
}
