/*
 * Completes an iso item's upgrade: it saves the new state, refreshes the island, then plays the
 * reward celebration. The state changes run inside one GameStateService.Save. They finish the
 * upgrade, handle landmark progress and compute the seasonal flags that are later read by the
 * seasonal display step. The celebration is a chained coroutine tied to the island UI scene root.
 * It shows gained flowers when the level adds any, then the seasonal view, then the
 * placement-finished trigger. IsCelebrationInProgress is set while this runs and is cleared either
 * immediately or when the flower doober lands.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Shared;
using Alsanor.Coroutines;
using Alsanor.UnityFramework;

namespace Alsanor.Adv5.Island
{
	public class AcceptUpgradeIsoItemCommand : ICommand
	{
		private readonly IsoItemState isoitem;
		/// <summary>
		/// Both flags are written by UpdateSeasonalState and read by UpdateSeasonalView.
		/// </summary>
		private bool canAddToSeasonalCollection;
		private bool canAddSeasonalReward;

		[Inject]
		public IslandTooltipsController IslandTooltipsController { private get; set; }
		[Inject]
		public IslandUIController IslandUiController { private get; set; }
		[Inject]
		public IScheduler Scheduler { private get; set; }
		[Inject]
		public IGameStateService GameStateService { private get; set; }
		[Inject]
		public IslandIsoItemDownloader IsoItemDownloader { private get; set; }
		[Inject]
		public IsoItemViewControllerService IsoItemViewControllerService { private get; set; }
		[Inject]
		public IslandIsometryController IslandIsometryController { private get; set; }
		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }
		[Inject]
		public SelectedIsoItemProvider SelectedIsoItemProvider { private get; set; }
		[Inject]
		public AudioService AudioService { private get; set; }
		[Inject]
		public IslandConstructionController IslandConstructionController { private get; set; }
		[Inject]
		public SeasonalStateService SeasonalStateService { private get; set; }
		[Inject]
		public FeatureTriggerController FeatureTriggerController { private get; set; }
		[Inject]
		public IAchievementService AchievementService { private get; set; }

		public AcceptUpgradeIsoItemCommand(IsoItemState isoItem)
		{
			this.isoitem = isoItem;
		}

		/// <summary>
		/// User state is updated first, because the reward sequence's seasonal step uses the flags
		/// stored during that save.
		/// </summary>
		public void Execute()
		{
			UpdateUserState();
			UpdateIsland();
			UpdateAchievements();
			StartUpgradeRewardSequence();
		}

		private void UpdateUserState()
		{
			GameStateService.Save(() =>
			{
				// Upgrade completion is stamped with the scheduler's UTC time.
				this.isoitem.FinishUpgrade(this.Scheduler.UtcNow);

				if (isoitem.Config.Category.Equals(Services.IsoItemCategory.Landmark))
				{
					// Landmarks restart their level bar at 0 after each upgrade.
					this.isoitem.LevelBarProgress = 0;
					InjectionFactory.Create<UpdateLandmarkAccomplishmentCommand>().Execute();
				}

				UpdateSeasonalState(this.isoitem);
				UpdateFlowersState();
			});
		}

		private void UpdateIsland()
		{
			// Marked before the visuals swap; StartUpgradeRewardSequence or the doober completion
			// clears it.
			this.isoitem.IsCelebrationInProgress = true;
			this.IslandTooltipsController.Refresh();
			this.IslandConstructionController.RemoveConstruction(this.isoitem);
			this.IsoItemDownloader.DownloadAndSwapVisuals(this.isoitem);

			AudioService.PlaySFX(AudioId.iso_construction_finish);
		}

		private void StartUpgradeRewardSequence()
		{
			// Gained flowers are the new level's flowers minus the previous level's, dots
			// included. For example, 12 minus 10 gives 2, so the long branch runs with amount 2.
			int flowersAdded = this.isoitem.CurrentLevelConfig().Flowers - this.isoitem.LastLevelConfig().GetFlowersIncludingDots();
			if (flowersAdded == 0)
			{
				// With no flowers to show, the celebration ends at once and only the seasonal view
				// and trigger run.
				this.isoitem.IsCelebrationInProgress = false;
				Coroutines.CancellationExtension.StartAndAwait(
					Alsanor.Coroutines.Coroutines.ContinueWith(
						Alsanor.Coroutines.Coroutines.ContinueWith(Alsanor.Coroutines.Coroutines.Empty(), UpdateSeasonalView),
						TriggerPlacementFinished),
					GameObjectCancelation.CreateCancelationToken(this.IslandUiController.SceneRoot)).Start();
			}
			else
			{
				// Waits 1.8s, shows the floating number, flies the doober, then runs the seasonal
				// view and the trigger in that order. The chain is cancelled through a token made
				// from the island UI scene root.
				Coroutines.CancellationExtension.StartAndAwait(
					Alsanor.Coroutines.Coroutines.ContinueWith(
						Alsanor.Coroutines.Coroutines.ContinueWith(
							Alsanor.Coroutines.Coroutines.ContinueWith(
								Alsanor.Coroutines.Coroutines.ContinueWith(
									Alsanor.Coroutines.Coroutines.ContinueWith(Alsanor.Coroutines.Coroutines.Empty(), () => new UnityEngine.WaitForSeconds(1.8f)),
									() => { ShowFlowersFloatingNumber(flowersAdded); }), () => ShowFlowersDoober(flowersAdded)), UpdateSeasonalView),
						TriggerPlacementFinished),
					GameObjectCancelation.CreateCancelationToken(this.IslandUiController.SceneRoot)).Start();
			}
		}

		private void ShowFlowersFloatingNumber(int amount)
		{
			var dooberResources = new System.Collections.Generic.List<Core.DooberResource>
			{
				new DooberResource
				{
					Type = ResourceType.Flower,
					Amount = amount,
				}
			};

			InjectionFactory.Create<Core.ShowFloatingNumberCommand>(dooberResources, isoitem).Execute();
		}

		private IEnumerator ShowFlowersDoober(int amount)
		{
			var dooberResource = new DooberResource
			{
				Type = ResourceType.Flower,
				Amount = amount,
			};

			// The doober starts at the item's view centre, projected through the isometric camera
			// into screen space.
			var isoItemViewController = IsoItemViewControllerService.GetViewController(this.isoitem);
			var viewCenterPosition = isoItemViewController.GetViewCenterPosition();
			var isoCam = IslandIsometryController.SceneRoot.IsoCamera;
			var screenPos = (UnityEngine.Vector2) isoCam.WorldToScreenPoint(viewCenterPosition);

			var config = new DooberFlyConfig
			{
				Direction = DooberFlyDirection.ToResource,
				Resource = dooberResource,
				ScreenPos = screenPos,
				SortingOrder = IslandUiController.SceneRoot.Canvas.sortingOrder,
				ShowFlourish = true,
				BlockInput = false,
			};

			return InjectionFactory.Create<Core.ResourceDooberFlyCommand>(dooberResource.Type, config).Execute()
				.ContinueWith(() => { isoitem.IsCelebrationInProgress = false; });
		}

		private void UpdateSeasonalState(Services.IsoItemState isoItem)
		{
			// Both flags are read before TryAddingSeasonalCommand runs. A reward is only checked
			// when the item cannot join the collection, so at most one flag is true.
			this.canAddSeasonalReward = false;
			this.canAddToSeasonalCollection = this.SeasonalStateService.CanAddIsoItemToCollection(isoItem) ;

			if (!this.canAddToSeasonalCollection)
			{
				this.canAddSeasonalReward = this.SeasonalStateService.CanAddReward(isoItem);
			}

			InjectionFactory.Create<TryAddingSeasonalCommand>(isoItem).Execute();
		}

		private void UpdateAchievements()
		{
			AchievementService.UpdateAchievement<SeasonalAchievement>();
			AchievementService.UpdateIncrementalAchievement<LevelAchievement>();
			AchievementService.UpdateIncrementalAchievement<BuildingAchievement>();
		}

		private IEnumerator UpdateSeasonalView()
		{
			return InjectionFactory.Create<ShowAddingSeasonalCommand>(this.isoitem,this.canAddToSeasonalCollection,this.canAddSeasonalReward).Execute();
		}

		private void TriggerPlacementFinished()
		{
			if (IsPlacementFinished())
			{
				this.FeatureTriggerController.Trigger(Shared.TriggerOrigin.IsoItemPlacementFinished);
			}
		}

		private void UpdateFlowersState()
		{
			if (IsPlacementFinished())
			{
				InjectionFactory.Create<UpdateMaxFlowersCommand>().Execute();
			}
		}

		/// <summary>
		/// True when no item is in placement mode and this item's config cannot be bought again.
		/// Gates both the max-flowers update and the feature trigger.
		/// </summary>
		private bool IsPlacementFinished()
		{
			var selectedIsoItem = this.SelectedIsoItemProvider.SelectedIsoItem;
			return (selectedIsoItem == null || !selectedIsoItem.IsInPlacementMode) && !isoitem.Config.Behaviour.CanBeBoughtAgain;
		}
	}
}
