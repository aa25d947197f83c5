/*
 * Drives the side interface shown while visiting a friend's island. Init hides the HUD, wires the
 * four buttons and fills in the current friend's name, level and both profile pictures. It also
 * gives the floating-text controller its view and cameras, highlights one button, may open the
 * shrub shop, and finally shows the side buttons. The highlight and the shop auto-open both read
 * VisitFriendsStateService, and UpdateHighlightState re-evaluates the highlight when that state
 * changes. Dispose releases the settings and fullscreen button controllers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Features.Island.Commands;

namespace Alsanor.Adv5.Island
{
	public class FriendsIslandUIController : SceneController<FriendsIslandUIController, FriendsIslandUIRoot>
	{
		const float ShopHighlightAnimationSpeed = 1.7f;

		SettingsButtonViewController settingsButtonViewController;
		FullscreenButtonViewController fullscreenButtonViewController;

		[Inject]
		public FloatingTextController FloatingTextController {private get; set;}

		[Inject]
		public VisitFriendsStateService VisitFriendsStateService {private get; set;}

		[Inject]
		public SocialFriendsService SocialFriendsService {private get; set;}

		[Inject]
		public SocialImageService SocialImageService {private get; set;}

		[Inject]
		public TutorialStateService TutorialStateService {private get; set;}

		[Inject]
		public IslandIsometryController IslandIsometryController {private get; set;}

	    public bool IsActive { get; protected set; }

        public override IEnumerator Init()
		{
			// The HUD hide coroutine runs on its own; Init does not wait for it to finish.
			Coroutines.Coroutines.Start (InjectionFactory.Create<HideHudCommand> (true).Execute ());

			AddListeners();
            InitTexts();
			InitFriendsProfiles();
			InitFloatingText ();
			InitButtonStates ();
			OpenShopInitialy ();
			InitSettingsButtonViewController ();
			InitFullscreenButtonViewController ();
			// Runs after all buttons are set up and also decides whether the next-friend button is
			// enabled.
			ShowSideUI ();

			return base.Init();
		}

		public override void Dispose()
		{
			settingsButtonViewController.SafeDispose ();
			fullscreenButtonViewController.SafeDispose ();
			base.Dispose();
		}
			
		public void HideSideUI()
		{
			IsActive = false;
			SetAnimatorsActive(SceneRoot.FriendsIslandAnimators, false);
		}

		public void ShowSideUI()
		{
			IsActive = true;
			SetAnimatorsActive(SceneRoot.FriendsIslandAnimators, true);

			// Visiting a next friend needs at least two friends; with zero or one friend the
			// button is disabled.
			SceneRoot.VisitNextFriendButton.enabled = SocialFriendsService.Friends.Count () > 1;
		}

		public void UpdateHighlightState ()
		{
			InitButtonStates ();
		}

		/// <summary>
		/// Display and Hide change only the alpha, so the canvas group keeps its interactable
		/// setting.
		/// </summary>
		public void Display()
		{
			SceneRoot.CanvasGroup.alpha = 1;
		}

		public void Hide()
		{
			SceneRoot.CanvasGroup.alpha = 0;
		}

		void AddListeners()
		{
			SceneRoot.HomeIslandButton.onClick.AddListener(OnHomeIslandButtonClicked);
			SceneRoot.VisitNextFriendButton.onClick.AddListener(OnVisitNextFriendButtonClicked);
			SceneRoot.ShrubShopOpenButton.onClick.AddListener (OnShrubShopButtonClicked);
			SceneRoot.FriendsListButton.onClick.AddListener (OnFriendsListButtonClicked);
		}

		void OpenShopInitialy()
		{
			// The shop opens by itself only if placing for this friend is possible, shrubs are
			// available, and the visit-friends tutorial is not in its VisitFriend step.
			if (VisitFriendsStateService.CanPlaceForFriend () 
				&& VisitFriendsStateService.HasAvailableShrubs ()
				&& TutorialStateService.GetCurrentVisitFriendsTutorialState() != VisitFriendsTutorialState.VisitFriend)
				
			{
				OnShrubShopButtonClicked ();
			}
		}

		void InitButtonStates()
		{
			// All three highlights are removed first, so repeated calls leave only the newly
			// chosen highlight.
			SpriteEffectFactory.RemoveButtonHighlight (SceneRoot.ShrubShopHighlightImage.gameObject);
			SpriteEffectFactory.RemoveButtonHighlight (SceneRoot.HomeButtonHighlighImage.gameObject);
			SpriteEffectFactory.RemoveButtonHighlight (SceneRoot.VisitNextFriendHighlightImage.gameObject);

			// Shop (faster animation) when placing is possible and shrubs remain; home when
			// placing is possible but no shrubs remain; otherwise the next-friend button.
			if (VisitFriendsStateService.CanPlaceForFriend()) 
			{
				if(VisitFriendsStateService.HasAvailableShrubs())
				{
					SpriteEffectFactory.AddButtonHighlight (SceneRoot.ShrubShopHighlightImage.gameObject).ChangeAnimationSpeed(ShopHighlightAnimationSpeed);
				}
				else
				{
					SpriteEffectFactory.AddButtonHighlight (SceneRoot.HomeButtonHighlighImage.gameObject);
				}
			} 
			else 
			{
				SpriteEffectFactory.AddButtonHighlight (SceneRoot.VisitNextFriendHighlightImage.gameObject);
			}
		}

		void InitTexts()
		{
			SceneRoot.VisitNextButtonText.text = LocalisationService.GetText("visit_friends.ui.next_friend");
		}

		void InitFriendsProfiles()
		{
			// RemoteUser may be null; the name and level texts are then left unchanged, and its
			// picture falls back to the default sprite.
			var currentFriend = VisitFriendsStateService.RemoteUser;
			var nextFriend = SocialFriendsService.GetNext (VisitFriendsStateService.RemoteSbsId);

			if(currentFriend != null)
			{
				SceneRoot.CurrentFriendName.text = currentFriend.GetName();
				SceneRoot.CurrentFriendLevel.text = currentFriend.GetJuneLevel().ToString();
			}

			// Both pictures load side by side; Await joins the two futures into one, which is then
			// started with StartAndCatch.
			var getSprites = 
				new List<Future<object>>
				{
					LoadFriendImage(currentFriend, SceneRoot.CurrentFriendProfileImage).StartAndCatch(),
					LoadFriendImage(nextFriend, SceneRoot.NextFriendProfileImage).StartAndCatch()
				}.Await ();

			getSprites.StartAndCatch ();
		}

		void InitSettingsButtonViewController()
		{
			settingsButtonViewController = InjectionFactory.Create<SettingsButtonViewController>();
			settingsButtonViewController.Init(SceneRoot.SettingsButton);
		}

		void InitFullscreenButtonViewController()
		{
			fullscreenButtonViewController = InjectionFactory.Create<FullscreenButtonViewController>();
			fullscreenButtonViewController.Init(SceneRoot.FullscreenButton);
		}

		void InitFloatingText()
		{
			// The iso camera is read from IslandIsometryController's scene root, so that root must
			// already be set when Init runs.
			this.FloatingTextController.Init(SceneRoot.FloatingTextView, this.IslandIsometryController.SceneRoot.IsoCamera, this.SceneRoot.Canvas.worldCamera);
		}

		private IEnumerator LoadFriendImage(ISocialUser socialUser, Image profileImageContainer)
		{
			// With no user, the default sprite is shown at once and also returned as the coroutine
			// result.
			if (socialUser == null) 
			{
				var defaultSprite = SceneRoot.DefaultProfileImage;
				profileImageContainer.sprite = defaultSprite;
	
				return Coroutines.Coroutines.Yield (defaultSprite);
			}

			return SocialImageService.LoadPicture (socialUser.GetPictureUrl ())
				.ContinueWith (img => {
					// A null image from the picture service also falls back to the default sprite.
					profileImageContainer.sprite = img != null ? img : SceneRoot.DefaultProfileImage;
				});
		}

		void OnShrubShopButtonClicked()
		{
			PopupLoader.Load<ShrubShopPopupRoot, ShrubShopPopupController> (UnityEngine.SceneManagement.LoadSceneMode.Additive, true, (controller) => {
				return controller.Init (SceneRoot.ShrubShopOpenButton.GetComponent<RectTransform> ()).StartAndCatch ();
			});

		}

		void OnVisitNextFriendButtonClicked()
		{
			// With no next friend the click does nothing; otherwise the side UI hides, and the
			// friend's island loads only after the HUD hide has finished.
			var nextFriend = SocialFriendsService.GetNext (VisitFriendsStateService.RemoteSbsId);

			if(nextFriend != null)
			{
				HideSideUI ();

				InjectionFactory.Create<HideHudCommand>().Execute()
					.ContinueWith(() => 
						{
							return InjectionFactory.Create<LoadFriendIslandCommand>(nextFriend.GetSbsUserId()).Execute();
						})
					.StartAndCatch();
             }
         }

		void OnHomeIslandButtonClicked()
		{
			InjectionFactory.Create<LoadHomeIslandCommand>().Execute().StartAndCatch();
		}

		void OnFriendsListButtonClicked()
		{
			InjectionFactory.Create<OpenFriendsListPopupCommand> (SceneRoot.FriendsListButton.GetComponent<RectTransform>(), VisitFriendsStateService.RemoteSbsId).Execute ();
		}

		void SetAnimatorsActive(IEnumerable<Animator> animators, bool active)
		{
			foreach(Animator animator in animators)
			{
				// Every animator is enabled, even on inactive objects, but the visible flag is set
				// only where the object itself is active.
				animator.enabled = true;

				if(animator.gameObject.activeSelf)
				{
					animator.SetBool(IslandUIController.VisibleParameter, active);
				}
			}
		}
	}
}
