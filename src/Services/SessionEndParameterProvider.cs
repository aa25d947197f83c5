/*
 * Computes session-end parameters for the "send" call: the duration since
 * TrackingSession.SessionStart, the rounds played this session, and the tracking index of the
 * scene captured by Prepare.
 */
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Tracking.Parameters;

namespace Alsanor.Adv5.Services
{
    public class SessionEndParameterProvider : IParameterProvider, IPrepareParameterProvider, IDisposable
    {
		#region properties
		[Inject]
		public IScheduler Scheduler { private get; set; }

		[Inject]
		public TrackingSession TrackingSession { private get; set; }

		[Inject]
		public SceneConfigService SceneConfigService { private get; set; }

		[Inject]
		public FlowerStateService FlowerStateService { private get; set; }

        SceneConfig SceneOnGameStart;
        #endregion

        public void Prepare(Dictionary<string, object> data)
        {
			// Captured when GameStateInitialized calls Prepare, as the last config in the range
			// from 0 to the current MaxFlowers. Dispose does not clear it, so every later "send"
			// reports this scene.
			var scene = SceneConfigService.GetLastConfigInFlowersRange(0, FlowerStateService.MaxFlowers);
			SceneOnGameStart = scene;
        }

        public void AddParametersTo(Dictionary<string, object> data)
        {
			// Whole seconds with the fraction cut off: a session of 95.8 s sends 95.
			data[TrackingKeys.Duration] = (int)Scheduler.UtcNow.Subtract(TrackingSession.SessionStart).TotalSeconds;
			data[TrackingKeys.Rounds] = TrackingSession.TotalRoundsInSession;
			// 0 when Prepare has not run or found no config.
			data[TrackingKeys.StartLvl] = SceneOnGameStart == null ? 0 : SceneOnGameStart.ToTrackingIndex();
        }

        public void Dispose() { }
    }
}
