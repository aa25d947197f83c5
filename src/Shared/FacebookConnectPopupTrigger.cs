/*
 * Decides when to remind a logged-out player to connect Facebook, and opens that popup. CanTrigger
 * needs a due reminder and no tutorial in progress, but being at the season-unlock tutorial step
 * counts as not being in the tutorial. Trigger hides the HUD and the island side UI, blurs the
 * isometric view and loads the popup additively. The popup's init callback records the reminder in
 * saved state before it initializes the controller with the reminder-popup tracking source.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.FacebookConnect;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Shared
{
	public class FacebookConnectPopupTrigger : IFeatureTrigger
	{
		[Inject]
		public PopupLoader PopupLoader { private get; set; }

		[Inject]
		public IFacebookService FacebookService { private get; set; }

		[Inject]
		public TutorialStateService TutorialStateService { private get; set; }

		[Inject]
		public SocialStateService SocialStateService { private get; set; }

		[Inject]
		public IGameStateService GameStateService { private get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		public BlurController BlurController { private get; set; }
		
		[Inject]
		public HudController HudController { private get; set; }
		
		[Inject]
		public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

		public bool CanTrigger()
		{
			bool loggedIn = FacebookService.IsLoggedIn();
			bool inTutorial = TutorialStateService.IsInTutorial() && TutorialStateService.GetCurrentStep() != FunnelConstants.UnlockSeasonStep;
			bool shouldRemindFacebookConnect = SocialStateService.FacebookStateService.ShouldRemindFacebookConnect();
			return !loggedIn && !inTutorial && shouldRemindFacebookConnect;
		}

		public void Trigger()
		{
			ErrorAnalyticsService.AddBreadcrumb("trigger fb connect popup");
			HudController.Hide(false);
			InjectionFactory.Create<HideIslandSideUICommand>().Execute();
			// The unblur action is set before Blur. OnUnblurActions undoes the two hide steps
			// above in the opposite order: first the side UI, then the HUD.
			BlurController.SetUnblurAction(OnUnblurActions);
			BlurController.Blur(BlurCamera.Isometry);
			PopupLoader.Load<FacebookConnectPopupRoot, FacebookConnectPopupController>(LoadSceneMode.Additive, true, InitFacebookConnectPopup, false);
		}
		
		private void OnUnblurActions()
		{
			InjectionFactory.Create<ShowIslandSideUICommand>().Execute();
			HudController.Display();
		}

		private IEnumerator InitFacebookConnectPopup(FacebookConnectPopupController controller)
		{
			GameStateService.Save(SocialStateService.FacebookStateService.SetFacebookConnectReminder);
			return controller.Init(TrackingValues.Facebook.SourceReminderPopup);
		}
	}
}
