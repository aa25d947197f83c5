/*
 * Offers an upgrade button above items that can be built or upgraded, except during certain
 * tutorial steps. DoesRespond decides whether the tooltip appears. Display picks between a
 * finish-construction button and an all-materials button and wires both to one handler. The
 * handler clears selection, hides the island side UI, and opens either a goldify popup or an
 * upgrade popup anchored to the tooltip.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;

namespace Alsanor.Adv5.Island
{
	public class UpgradeAvailableTooltipController : TooltipViewController
	{
		[Inject]
		public PopupLoader PopupLoader { private get; set; }

		[Inject]
		public MaterialStateService MaterialStateService { get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { get; set; }

		[Inject]
		public TutorialStateService TutorialStateService { get; set; }

		public override bool DoesRespond()
		{
			string currentStep = TutorialStateService.GetCurrentStep();
			// Being on any of these three tutorial steps hides the tooltip entirely.
			bool flag = currentStep == Alsanor.Adv5.Tutorial.FunnelConstants.PlaceChairsOnIslandStep || currentStep == Alsanor.Adv5.Tutorial.FunnelConstants.FinishChairsOnIslandStep || currentStep == Alsanor.Adv5.Tutorial.FunnelConstants.StartStep;
			// Outside those steps and below max level, the tooltip responds when no upgrade is
			// running and either initial construction is pending or the current level's materials
			// are in stock. For example, a construction site with no materials still responds.
			if (!flag && !isoItem.HasReachedMaxLevel())
			{
				return !isoItem.IsUpgradeInProgress && (isoItem.NeedsInitialConstruction() || MaterialStateService.HasEnough(isoItem.CurrentLevelConfig().RequiredMaterials));
			}
			return false;
		}

		protected override void Display(IslandTooltipView view)
		{
			UpgradeAvailableTooltipView upgradeView = view as UpgradeAvailableTooltipView;
			AddListeners(upgradeView);
			// The finish-construction button shows only for an item awaiting initial construction
			// without enough materials. Every other responding case shows the all-materials
			// button.
			if (isoItem.NeedsInitialConstruction() && !MaterialStateService.HasEnough(isoItem.CurrentLevelConfig().RequiredMaterials))
			{
				ShowFinishConstruction(upgradeView);
			}
			else
			{
				ShowAllMaterialsAvailable(upgradeView);
			}
			view.gameObject.SetActive(true);
		}

		private void AddListeners(UpgradeAvailableTooltipView view)
		{
			// Both buttons are cleared before adding, so a reused view runs one handler per click.
			// Both buttons route to the same handler with this view.
			view.AllMaterialsAvailableButton.onClick.RemoveAllListeners();
			view.FinishConstructionButton.onClick.RemoveAllListeners();
			view.AllMaterialsAvailableButton.onClick.AddListener(delegate
			{
				OnUpgradeButton(view);
			});
			view.FinishConstructionButton.onClick.AddListener(delegate
			{
				OnUpgradeButton(view);
			});
		}

		public override Alignment GetAlignment()
		{
			return Alignment.Top;
		}

		private void ShowAllMaterialsAvailable(UpgradeAvailableTooltipView view)
		{
			view.AllMaterialsAvailableButton.gameObject.SetActive(true);
			view.FinishConstructionButton.gameObject.SetActive(false);
		}

		private void ShowFinishConstruction(UpgradeAvailableTooltipView view)
		{
			view.AllMaterialsAvailableButton.gameObject.SetActive(false);
			view.FinishConstructionButton.gameObject.SetActive(true);
		}

		private void OnUpgradeButton(UpgradeAvailableTooltipView view)
		{
			InjectionFactory.Create<DeselectionCommand>().Execute();
			InjectionFactory.Create<HideIslandSideUICommand>().Execute();
			// Goldify takes priority over upgrade. Either popup is initialised with the item and
			// the tooltip's RectTransform as its anchor.
			if (isoItem.CanBeGoldified())
			{
				PopupLoader.Load<GoldifyBuildingPopupRoot, GoldifyBuildingPopupController>(LoadSceneMode.Additive, true, (GoldifyBuildingPopupController controller) => controller.Init(isoItem, view.GetComponent<RectTransform>()), false);
			}
			else
			{
				PopupLoader.Load<UpgradeBuildingPopupRoot, UpgradeBuildingPopupController>(LoadSceneMode.Additive, true, (UpgradeBuildingPopupController controller) => controller.Init(isoItem, view.GetComponent<RectTransform>()), false);
			}
		}

		public override Vector2 Offset()
		{
			return Vector2.zero;
		}
	}
}
