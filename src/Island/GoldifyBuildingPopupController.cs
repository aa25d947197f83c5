/*
 * Runs the goldify popup for one isometry item. Opening hides the context menus and tooltips and
 * blurs the isometry camera. Every way of closing goes through OnCloseAction, which restores all
 * three.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
	public class GoldifyBuildingPopupController : PopupSceneController<GoldifyBuildingPopupController, GoldifyBuildingPopupRoot>
	{
		IsoItemState isoItem;

		[Inject]
		public IslandContextMenuController IslandContextMenuController { get; set; }

        [Inject]
        public BlurController BlurController { get; set; }
        
        [Inject]
        public IslandTooltipsController IslandTooltipsController { get; set; }

		public IEnumerator Init(IsoItemState isoItem, RectTransform origin)
		{
			this.isoItem = isoItem;

			IslandContextMenuController.HideAll ();
			IslandTooltipsController.Hide ();

            BlurController.Blur(BlurCamera.Isometry, GetType());

			// The buttons get no handlers until base Init and the display from origin have
			// finished.
			return base.Init().ContinueWith(() => 
				{
					return Display(origin);
				})
				.ContinueWith(InitButtons);
		}

		protected override void OnCloseAction ()
		{
			// Shows the item's context menu again, removes the blur, shows the tooltips, then
			// hides the popup.
			IslandContextMenuController.Display (isoItem);
            BlurController.Unblur();
			IslandTooltipsController.Display ();
			Hide ();
		}

		void InitButtons ()
		{
			SceneRoot.CloseButton.onClick.AddListener(OnCloseButton);
			SceneRoot.BlockingBackground.onClick.AddListener ((eventData) => {
				OnCloseAction ();
			});
			SceneRoot.OkayButton.onClick.AddListener(OnOkayButton);
			SceneRoot.UpgradeButton.onClick.AddListener(OnUpgradeButton);
			// The upgrade button is visible only in the CI app environment.
			SceneRoot.UpgradeButton.gameObject.SetActive (AppEnvironment.GetCurrent() == AppEnvironment.CI);
		}

		void OnCloseButton ()
		{
			OnCloseAction ();
		}

		void OnOkayButton ()
		{
			OnCloseAction ();
		}

		void OnUpgradeButton ()
		{
			// The upgrade starts before the popup closes, and deselection runs last, after the
			// context menu has been shown again.
			InjectionFactory.Create<StartUpgradeIsoItemCommand>(isoItem).Execute();
			OnCloseAction ();
			InjectionFactory.Create<DeselectionCommand>(false).Execute();
		}
	}
}
