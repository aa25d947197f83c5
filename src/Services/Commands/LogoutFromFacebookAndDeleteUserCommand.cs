/*
 * Logs the player out of Facebook and of SBS Authentication, records a Facebook logout tracking
 * event, then returns the coroutine that loads the hard-reload root scene.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HardReload;
using static Alsanor.Services.SBS;

namespace Alsanor.Adv5.Services.Commands
{
	public class LogoutFromFacebookAndDeleteUserCommand : ICommandAsync
	{
		[Inject]
		public IFacebookService FacebookService { private get; set; }

		[Inject]
		public SceneLoader SceneLoader { private get; set; }

		[Inject]
		public ITrackingService TrackingService { private get; set; }

		public IEnumerator Execute()
		{
			FacebookService.Logout();
			// Both logouts run before tracking and the reload, so the reloaded scene starts with
			// neither session active.
			Authentication.Logout();
			TrackLogout();

			return SceneLoader.Load<HardReloadController>(typeof(HardReloadRoot));
		}

		private void TrackLogout()
		{
			TrackingService.Track(TrackingId.Facebook,
							new Dictionary<string, object>
							{
								{TrackingKeys.Facebook.FbAction, TrackingValues.Facebook.Logout}
							});
		}
	}
}
