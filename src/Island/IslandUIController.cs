/*
 * Drives the side buttons of the home island interface. Init shows the side buttons, then creates
 * one view controller per button, each bound to its view from IslandUIRoot. The seasonal
 * controller is also registered with HudViewControllerService. The public Update, Refresh and
 * Activate methods forward to these controllers, so they need Init to have run. Floating texts and
 * friends get their view and cameras separately through SetupFloatingText, which takes the
 * isometry camera from the caller.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Adv5.Hud;

namespace Alsanor.Adv5.Island
{
	public class IslandUIController : SceneController<IslandUIController, IslandUIRoot>
	{
		/// <summary>
		/// Hashed once and shared; FriendsIslandUIController uses it for its animators too.
		/// </summary>
		public static readonly int VisibleParameter = Animator.StringToHash("visible");
		ShopButtonViewController shopButtonViewController;
		SeasonalButtonViewController seasonalButtonViewController;
		PlayButtonViewController playButtonViewController;
		StarBoxButtonViewController starBoxButtonViewController;
		SettingsButtonViewController settingsButtonViewController;
		SaleButtonViewController saleButtonViewController;
		PhotobookButtonViewController photobookButtonViewController;
		FullscreenButtonViewController fullscreenButtonViewController;

		[Inject]
		public HudViewControllerService HudViewControllerService { private get; set; }

		[Inject]
		public FloatingTextController FloatingTextController {private get; set;}

		[Inject]
		public FloatingFriendController FloatingFriendController {private get; set;}

		public bool IsActive { get; private set;}

		public override IEnumerator Init()
		{
			// Sets the visible flag before the button controllers exist; it only touches the
			// animators.
			ShowSideUI ();
			InitShopButtonViewController ();
			InitStarboxViewController ();
			InitSeasonalButtonViewController ();
			InitPlayButtonViewController ();
			InitSettingsButtonViewController ();
			InitWelcomeOfferButtonViewController();
			InitPhotobookButtonViewController();
			InitFullscreenButtonViewController ();
			return base.Init();
		}

		public void ActivateSaleButton()
		{
			saleButtonViewController.Activate();
		}

		public override void Dispose()
		{
			// Disposes all eight controllers created in Init before the base cleanup runs.
			shopButtonViewController.SafeDispose();
			seasonalButtonViewController.SafeDispose();
			playButtonViewController.SafeDispose();
			starBoxButtonViewController.SafeDispose();
			settingsButtonViewController.SafeDispose();
			saleButtonViewController.SafeDispose();
			photobookButtonViewController.SafeDispose();
			fullscreenButtonViewController.SafeDispose();
			base.Dispose();
		}

		public void UpdateSeasonalProgressButton ()
		{
			seasonalButtonViewController.UpdateProgress ();
		}

		public void UpdateShopNotifications ()
		{
			shopButtonViewController.Refresh ();
		}

		public void UpdatePhotobookButton ()
		{
			photobookButtonViewController.Refresh ();
		}

		public void UpdateStarboxNotifications()
		{
			starBoxButtonViewController.Refresh ();
		}

		public void UpdatePlayButtonNotifications()
		{
			playButtonViewController.Refresh();
		}

		/// <summary>
		/// Both alpha and interactable change, so a hidden interface also stops taking input.
		/// </summary>
		public void Display()
		{
			SceneRoot.CanvasGroup.alpha = 1;
			SceneRoot.CanvasGroup.interactable = true;
		}

		public void Hide()
		{
			SceneRoot.CanvasGroup.alpha = 0;
			SceneRoot.CanvasGroup.interactable = false;
		}

		public void RefreshSales()
		{
			saleButtonViewController.Refresh();
		}

		void InitShopButtonViewController()
		{
			shopButtonViewController = InjectionFactory.Create<ShopButtonViewController>();
			shopButtonViewController.Init(SceneRoot.ShopButton);
		}

		void InitStarboxViewController()
		{
			starBoxButtonViewController = InjectionFactory.Create<StarBoxButtonViewController> ();
			starBoxButtonViewController.Init(SceneRoot.StarBoxButton);
		}

		void InitSeasonalButtonViewController()
		{
			seasonalButtonViewController = InjectionFactory.Create<SeasonalButtonViewController>();
			seasonalButtonViewController.Init();

			// Unlike the other button controllers, this one gets its view here, at registration
			// under the Seasonal resource type in the Island HUD group.
			HudViewControllerService.RegisterController(ResourceType.Seasonal, seasonalButtonViewController, SceneRoot.SeasonalButton, HudGroupType.Island);
		}

		void InitPlayButtonViewController()
		{
			playButtonViewController = InjectionFactory.Create<PlayButtonViewController>();
			playButtonViewController.Init(SceneRoot.PlayButton);
		}

		void InitSettingsButtonViewController()
		{
			settingsButtonViewController = InjectionFactory.Create<SettingsButtonViewController>();
			settingsButtonViewController.Init(SceneRoot.SettingsButton);
		}

		void InitWelcomeOfferButtonViewController()
		{
			saleButtonViewController = InjectionFactory.Create<SaleButtonViewController>();
			saleButtonViewController.Init(SceneRoot.SaleButton);
		}

		void InitPhotobookButtonViewController()
		{
			photobookButtonViewController = InjectionFactory.Create<PhotobookButtonViewController>();
			photobookButtonViewController.Init(SceneRoot.JournalButton);
		}

		void InitFullscreenButtonViewController()
		{
			fullscreenButtonViewController = InjectionFactory.Create<FullscreenButtonViewController>();
			fullscreenButtonViewController.Init(SceneRoot.FullscreenButton);
		}

		public void HideSideUI()
		{
			// Only animators on self-active objects get the flag; unlike the friend-visit version,
			// animators are not enabled here.
			IsActive = false;
			// hide all buttons with animation
			foreach(Animator animator in this.SceneRoot.ButtonAnimators)
			{
				if(animator.gameObject.activeSelf)
				{
					animator.SetBool(VisibleParameter, false);
				}
			}
		}

		public void ShowSideUI()
		{
			IsActive = true;
			foreach(Animator animator in this.SceneRoot.ButtonAnimators)
			{
				if(animator.gameObject.activeSelf)
				{
					animator.SetBool(VisibleParameter, true);
				}
			}
		}	

		/// <summary>
		/// Each Init call replaces the controller's view and cameras; the canvas world camera
		/// serves as the UI camera for both.
		/// </summary>
		public void SetupFloatingText(UnityEngine.Camera isoCamera)
		{
			this.FloatingTextController.Init(SceneRoot.FloatingTextView, isoCamera, this.SceneRoot.Canvas.worldCamera);
			this.FloatingFriendController.Init(SceneRoot.FloatingFriendView, isoCamera, this.SceneRoot.Canvas.worldCamera);
		}
	}
}
