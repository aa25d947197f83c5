/*
 * Runs a Facebook login as one coroutine chain. It freezes hard reload, game state serialising and
 * the back button, shows a blocking spinner scene, logs in, and associates the account through the
 * identity service. When the identity service calls back into MergeHandler with a local and a
 * remote user id, a merge popup is shown. Failures log out, restore the three frozen services,
 * show an error popup and then call the optional fail action. Success shows a confirmation popup
 * and then loads the hard reload scene in single mode, which replaces the loaded scenes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using NLog;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.FacebookConnect;
using Alsanor.Adv5.HardReload;
using Alsanor.Adv5.Shared;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;
using Alsanor.Services.Identity;
using Alsanor.UnityFramework;


namespace Alsanor.Adv5.Services.Commands
{
	public class LoginWithFacebookCommand : ICommandAsync
	{
		private readonly Log Log = NLog.Log.Logger<LoginWithFacebookCommand>();
		private readonly string trackingSource;
		private readonly Action onFailAction;
		/// <summary>
		/// This is set only once MergeHandler has loaded the merge popup and stays null otherwise,
		/// which CloseMergeScreen checks.
		/// </summary>
		private GameStateMergePopupController mergePopupController;
		/// <summary>
		/// This is assigned after the blocking layer scene loads, and each popup path closes it, so
		/// those paths rely on Execute having reached that point.
		/// </summary>
		private BlockingLayerController spinner;

		public LoginWithFacebookCommand(string source) : this(source, null)
		{
		}

		public LoginWithFacebookCommand(string source, [CanBeNull] Action failAction)
		{
			trackingSource = source;
			onFailAction = failAction;
		}

		[Inject]
		public IIdentityService IdentityService { private get; set; }

		[Inject]
		public IFacebookService FacebookService { private get; set; }

		[Inject]
		public SceneLoader SceneLoader { private get; set; }

		[Inject]
		public IGameStateService GameStateService { private get; set; }

		[Inject]
		public LifeCycleService LifeCycleService { private get; set; }

		[Inject]
		public IBackButtonService BackButtonService { private get; set; }

		[Inject]
		public ITrackingService TrackingService { private get; set; }

		[Inject]
		public TutorialStateService TutorialStateService { private get; set; }

		[Inject]
		public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

		public IEnumerator Execute()
		{
			// These three calls are undone only in DisplayErrorPopup; the success path ends in a
			// full reload instead.
			LifeCycleService.DisableHardReload();
			GameStateService.StopSerialising();
			BackButtonService.Disable(false);
			return SceneLoader.Load<BlockingLayerController>(typeof (BlockingLayerRoot), LoadSceneMode.Additive)
				.ContinueWith(controller =>
				{
					spinner = controller;
					return FacebookService.Login();
				})
				.ContinueWith(result => HandleFacebookLogin(result));
		}

		private IEnumerator HandleFacebookLogin(FacebookLoginResult loginResult)
		{
			// A cancelled login shows the error popup without the tracking and warning report that
			// the Error case sends.
			if (loginResult.Type == FacebookLoginResult.ResultType.Cancelled)
			{
				return DisplayErrorPopup();
			}
			
			if (loginResult.Type == FacebookLoginResult.ResultType.Error)
			{
				TrackAction(TrackingValues.Facebook.LoginFailed);

			    var errorParams = new Dictionary<string, object>();
			    errorParams.SafeAdd("raw_result", loginResult.Payload);
			    ErrorAnalyticsService.ReportWarning("fb login failed", errorParams);
			    
                return DisplayErrorPopup();
			}

			TrackAction(TrackingValues.Facebook.Login);
			
			// MergeHandler is the callback the identity service uses for a merge; any result other
			// than the three checked below, including plain success, falls through to the success
			// popup.
			return IdentityService.AssociateWithFacebook(MergeHandler).ContinueWith(result =>
			{
				if (result == IdentityResult.AssociationError)
				{
					Log.Warn("fb association failed");
					return DisplayErrorPopup();
				}
				
				if (result == IdentityResult.MergeError)
				{
					// The merge popup may still be open here, so it is closed before the error
					// popup appears.
					CloseMergeScreen();
					Log.Warn("fb identity merge failed");
					return DisplayErrorPopup();
				}

				if (result == IdentityResult.MergeSuccess)
				{
					CloseMergeScreen();
					return DisplaySuccessPopup();
				}

				return DisplaySuccessPopup();
			});
		}

		/// <summary>
		/// Loads the merge popup additively, closes the spinner once it is loaded, and returns the
		/// popup's Init sequence, whose string result becomes this enumerator's result for the
		/// identity service.
		/// </summary>
		private IEnumerator<string> MergeHandler(string localUserId, string remoteUserId)
		{
			return SceneLoader
				.Load<GameStateMergePopupController>(typeof (GameStateMergePopupRoot), LoadSceneMode.Additive)
				.ContinueWith(controller =>
                {
                    spinner.Close();
					mergePopupController = controller;
					return controller.Init(localUserId, remoteUserId);
				});
		}

		private void CloseMergeScreen()
		{
			if (mergePopupController != null)
			{
				mergePopupController.Close();
			}
		}

		/// <summary>
		/// Shows the success popup with the tracking source; ReloadGame starts only after Display's
		/// enumerator completes.
		/// </summary>
		private IEnumerator DisplaySuccessPopup()
		{
			return SceneLoader
				.Load<FacebookConnectSuccessPopupController>(typeof (FacebookConnectSuccessPopupRoot),
					LoadSceneMode.Additive)
				.ContinueWith(controller =>
                {
                    spinner.Close();
					return controller.Display(trackingSource);
				})
				.ContinueWith(() => ReloadGame());
		}

		private IEnumerator ReloadGame()
		{
			// Single mode unloads the additive scenes, including this flow's popups and spinner.
			return SceneLoader.Load<HardReloadController>(typeof (HardReloadRoot), LoadSceneMode.Single);
		}

		private IEnumerator DisplayErrorPopup()
		{
			// Logging out and re-enabling the services happen before the popup loads, so the game
			// is back to normal while the error popup is visible.
			FacebookService.Logout();

			LifeCycleService.EnableHardReload();
			GameStateService.ResumeSerialising();
			BackButtonService.Enable(false);
			
			return SceneLoader
				.Load<FacebookConnectErrorPopupController>(typeof (FacebookConnectErrorPopupRoot),
					LoadSceneMode.Additive)
				.ContinueWith(controller =>
                {
                    spinner.Close();
					return controller.Display();
				})
				.ContinueWith(() =>
				{
					// onFailAction is null when the one-argument constructor was used; otherwise
					// it runs after the popup's Display finishes.
					if (onFailAction != null)
					{
						onFailAction();
					}
				});
		}

		private void TrackAction(string fbAction)
		{
			var eventParams = new Dictionary<string, object>
			{
				{TrackingKeys.Facebook.FbAction, fbAction},
				{TrackingKeys.Facebook.Source, trackingSource}
			};

			// The extra E1 = 1 entry is added only when the login came from the title source while
			// the tutorial is on its start step, so such a login sends three parameters and any
			// other sends two.
			if (trackingSource == TrackingValues.Facebook.SourceTitle &&
			    TutorialStateService.GetCurrentStep() == FunnelConstants.StartStep)
			{
				eventParams.Add(TrackingKeys.Facebook.E1, 1);
			}
			
			TrackingService.Track(TrackingId.Facebook, eventParams);
		}
	}
}
