/*
 * Holds per-session tracking state that the service and the providers share. Start records the
 * scene, counts the round and issues a new RoundId, which stays null until the first Start.
 */
using System;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
	public class TrackingSession
	{
		public DateTime SessionStart;

		public SceneState LastStartedScene { get; private set; }

		public int TotalRoundsInSession { get; private set; }

		public string RoundId { get; private set; }

		public TrackingSession()
		{
			TotalRoundsInSession = 0;
		}

		public void Start(SceneState scene)
		{
			LastStartedScene = scene;
			TotalRoundsInSession += 1;
			// Format "N" gives 32 hexadecimal digits without hyphens.
			RoundId = Guid.NewGuid().ToString("N");
		}

		public void Finish()
		{
		}
	}
}
