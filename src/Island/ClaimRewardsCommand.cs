/*
 * Claims a set of rewards. Each reward that is not an Iso item is shown as a resource doober
 * flying from the screen centre. The Iso reward is then handed to placement mode on the island
 * grid. Execute builds one coroutine chain: every doober step is appended in list order, and
 * PlaceIsoItem runs only after the last doober step finishes. The reward list and sorting order
 * are fixed at construction and read by every step.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
	public class ClaimRewardsCommand : ICommandAsync
	{
		[Inject]
		public HudViewControllerService HudViewControllerService { private get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		public IslandIsometryController IslandIsometryController { private get; set; }

		[Inject]
		public InventoryStateService InventoryStateService { private get; set; }

		[Inject]
		public EnergyOfferConfigService EnergyOfferConfigService { private get; set; }

		[Inject]
		public EnergyStateService EnergyStateService { private get; set; }

		private readonly List<RewardController> rewards;
		private readonly int sortingOrder;

		public ClaimRewardsCommand(List<RewardController> rewards, int sortingOrder)
		{
			this.sortingOrder = sortingOrder;
			this.rewards = rewards;
		}

		public IEnumerator Execute()
		{
			// PlaceIsoItem sits in the continuation, so the item is placed only after all doober
			// animations have completed.
			return SpawnDoobers().ContinueWith(() =>
			{
				PlaceIsoItem();
			});
		}

		private IEnumerator SpawnDoobers()
		{
			// The chain starts from an empty coroutine. If there are no doober rewards,
			// SpawnDoobers yields nothing and Execute goes straight to placement.
			var enumerator = Coroutines.Coroutines.Empty();

			var rewardsUsingDoobers = GetRewardsUsingDoobers();

			foreach (var rewardConfig in rewardsUsingDoobers)
			{
				// Type and amount are computed while the chain is being built, not when each step
				// runs. The lambda below captures these values.
				var resourceType = GetResourceType(rewardConfig);
				var dooberAmount = GetDooberAmount(rewardConfig);

				enumerator = enumerator.ContinueWith(() =>
				{
					return SpawnDoobersForReward(resourceType, dooberAmount);
				});
			}

			return enumerator;
		}

		private IEnumerator SpawnDoobersForReward(ResourceType resourceType, int amount)
		{
			var doober = new DooberResource
			{
				Type = resourceType,
				Amount = amount
			};

			var config = new DooberFlyConfig
			{
				Direction = DooberFlyDirection.ToResource,
				Resource = doober,
				ScreenPos = new Vector2(Screen.width, Screen.height) * 0.5f,
				SortingOrder = sortingOrder,
				ShowFlourish = true,
				BlockInput = true,
			};

			return InjectionFactory.Create<ResourceDooberFlyCommand>(doober.Type, config).Execute();
		}

		private void PlaceIsoItem()
		{
			// The placement cell is the grid position under the centre of the island's iso camera
			// view.
			var pos = Grid.ScreenCenterToGridPosition(IslandIsometryController.SceneRoot.IsoCamera);
			var iso = InventoryStateService.GetItemState(FindIsoItemId());

			InjectionFactory.Create<EnterPlacementIsoItemCommand>(iso, pos).Execute();
		}

		/// <summary>
		/// Returns the Id of the first Iso reward, or null when there is none. Any further Iso
		/// rewards are ignored.
		/// </summary>
		private string FindIsoItemId()
		{
			return rewards
				.Where(reward => reward.Config.Type == RewardType.Iso)
				.Select(tuple => tuple.Id)
				.FirstOrDefault();
		}

		/// <summary>
		/// Keeps every reward except Iso ones, in their original order.
		/// </summary>
		private List<RewardConfig> GetRewardsUsingDoobers()
		{
			return rewards
				.Where(c => c.Config.Type != RewardType.Iso)
				.Select(tuple => tuple.Config)
				.ToList();
		}

		private ResourceType GetResourceType(RewardConfig rewardConfig)
		{
			// Rewards without a currency type fly as Energy.
			return rewardConfig.GetCurrencyType() != CurrencyType.None ? rewardConfig.GetCurrencyType().ToResourceType() : ResourceType.Energy;
		}

		private int GetDooberAmount(RewardConfig config)
		{
			// For an energy refill the amount is derived and config.Amount is ignored.
			if (config.Type == RewardType.Energyrefill)
			{
				// For example, a MaxEnergy of 30 with a Refill of 2 flies 60 energy.
				return EnergyStateService.EnergyState.MaxEnergy * EnergyOfferConfigService.GetConfig(config.Id).Refill;
			}
			return config.Amount;
		}
	}
}
