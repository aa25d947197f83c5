/*
 * Blurs the isometric view unless a blur is already active, then shows the visit-friend loading
 * screen with the visited user's name. Once that screen is up, the blur is placed just below it.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Features.Island.Commands
{
	public class ShowVisitFriendLoadingScreenCommand : ICommandAsync
	{
		private readonly bool goingHome;

		[Inject]
		public LoadingController LoadingController { private get; set; }

		[Inject]
		public BlurController BlurController { private get; set; }

		[Inject]
		public SocialFriendsService SocialFriendsService { private get; set; }

		[Inject]
		public VisitFriendsStateService VisitFriendsStateService { private get; set; }

		public ShowVisitFriendLoadingScreenCommand(bool goingHome = false)
		{
			this.goingHome = goingHome;
		}

		/// <summary>
		/// Returns the loading coroutine instead of running it, so the caller drives it; the blur's
		/// sorting order is set only after the loading controller is delivered, one below its
		/// canvas order.
		/// </summary>
		public IEnumerator Execute()
		{
			if (!BlurController.IsActive())
				BlurController.Blur(BlurCamera.Isometry);
			// An unknown user yields an empty name rather than an error.
			var user = SocialFriendsService.GetUserBySbsUserId(VisitFriendsStateService.RemoteSbsId);
			return LoadingController
				.DisplayVisitFriendLoading(goingHome, user == null ? string.Empty : user.GetName())
				.ContinueWith(
					(FriendLoadingController controller) => BlurController.SetSortingOrder(controller.SceneRoot.Canvas.sortingOrder - 1));
		}
	}
}
