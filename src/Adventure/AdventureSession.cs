/*
 * Holds the state of one played adventure round: wall-clock play time minus paused time, the
 * rewards gathered, a miss-drag counter, and the scene id used for funnel tracking. Start must run
 * first, because it creates the rewards list and sets sceneId. Pause/Resume pairs and Finish then
 * shape Duration, which the round-end tracking event reads. The tracking events also read
 * checkpoint counts from AdventureSceneController.
 */
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Adventure
{
    public class AdventureSession
    {
        [Inject] public IScheduler Scheduler { set; private get; }
        [Inject] public ITrackingService TrackingService { set; private get; }

        [Inject] public AdventureSceneController AdventureSceneController { set; private get; }

        private DateTime startTime;
        private DateTime finishTime;
        private DateTime pauseTime;
        private TimeSpan totalPauseDuration;

        private string sceneId;
        public bool IsReplay { get; private set; }

        private List<RewardConfig> rewards;

        /// <summary>
        /// Scene ids that emit a funnel step when SendFunnelTracking runs; scenes not listed here
        /// send nothing.
        /// </summary>
        private static readonly Dictionary<string, FunnelTrackingStep> adventureSceneEndFunnelSteps = new Dictionary<string, FunnelTrackingStep> {
            { "001-06", FunnelTrackingStep.FirstAdvSceneEnd }
        };

        private int missDrag;

        /// <summary>
        /// Resets all per-round timing and rewards. A finishTime of DateTime.MinValue marks the
        /// round as still running for Duration.
        /// </summary>
        public void Start(SceneState scene)
        {
            startTime = Scheduler.UtcNow;
            finishTime = DateTime.MinValue;

            pauseTime = DateTime.MinValue;
            totalPauseDuration = TimeSpan.Zero;

            rewards = new List<RewardConfig>();
            sceneId = scene.Config.SceneId;

            // A mastered scene counts as a replay, and TryAddRewards then ignores every reward for
            // this round.
            IsReplay = scene.IsMastered();
        }

        public void Finish()
        {
            finishTime = Scheduler.UtcNow;
        }

        public void Pause()
        {
            pauseTime = Scheduler.UtcNow;
        }

        public void Resume()
        {
            // Each Pause/Resume pair adds its span: pausing at 10s and resuming at 25s adds 15s.
            totalPauseDuration = totalPauseDuration.Add(Scheduler.UtcNow - pauseTime);
        }

        /// <summary>
        /// Returns seconds excluding pauses. With a start at 0s, 15s paused and no Finish yet, the
        /// value at now = 100s is 85. After Finish, the finish time replaces now.
        /// </summary>
        public double Duration()
        {
            if (finishTime == DateTime.MinValue)
            {
                return (Scheduler.UtcNow - startTime - totalPauseDuration).TotalSeconds;
            }

            return (finishTime - startTime - totalPauseDuration).TotalSeconds;
        }

        public void TryAddRewards(params RewardConfig[] rewards)
        {
            if (IsReplay)
            {
                return;
            }

            // The list returned by Rewards is this same instance, so callers see later additions.
            this.rewards.AddRange(rewards);
        }

        public List<RewardConfig> Rewards()
        {
            return rewards;
        }

        /// <summary>
        /// Pre-increment, so the first miss after a reset returns 1.
        /// </summary>
        public int CountMissDrag()
        {
            return ++missDrag;
        }

        public void ResetMissDragCount()
        {
            missDrag = 0;
        }

        public void SendRoundEndTracking(SceneOutcome outcome)
        {
            var parameters = new Dictionary<string, object>
            {
                [TrackingKeys.Outcome] = (int)outcome,
                [TrackingKeys.Duration] = (int)Duration(),
                [TrackingKeys.Mobj] = AdventureSceneController.TrackingCheckpointsCount,
                [TrackingKeys.Obj] = AdventureSceneController.TrackingCheckpointsTriggeredCount,
            };
            TrackingService.Track("eor", parameters);
        }

        public void SendRoundStartTracking()
        {
            var parameters = new Dictionary<string, object>
            {
                { TrackingKeys.Mobj, AdventureSceneController.TrackingCheckpointsCount }
            };
            TrackingService.Track("sor", parameters);
        }

        public void SendFunnelTracking()
        {
            if (adventureSceneEndFunnelSteps.ContainsKey(sceneId))
            {
                TrackingService.TrackFunnel(adventureSceneEndFunnelSteps[sceneId], false);
            }
        }
    }
}
