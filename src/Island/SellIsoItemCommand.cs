/*
 * Sells an iso item. The command captures the item's screen position and sell price, removes it
 * from the grid map and its view, then within a save removes its state and credits the price.
 * Afterward it refreshes the flower HUD counter and updates connected neighbours at the old
 * origin. It also shows a floating number and a doober flying toward the HUD.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class SellIsoItemCommand : ICommand
	{
		private readonly IsoItemState isoItem;

		[Inject]
		public CurrencyStateService CurrencyStateService { get; set; }

		[Inject]
		public IslandUIController IslandUiController { get; set; }

		[Inject]
		public IsoItemStateService IsoItemStateService { get; set; }

		[Inject]
		public IsoItemViewControllerService IsoItemViewControllerService { get; set; }

		[Inject]
		public GridMap GridMap { get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { get; set; }

		[Inject]
		public IGameStateService GameStateService { get; set; }

		[Inject]
		public IslandIsometryController IslandIsometryController { get; set; }

		[Inject]
		public HudViewControllerService HudViewControllerService { get; set; }

		public SellIsoItemCommand(IsoItemState isoItem)
		{
			this.isoItem = isoItem;
		}

		public void Execute()
		{
			// Screen position and sell price are read before any removal step runs.
			var controller = IsoItemViewControllerService.GetViewController(isoItem);
			var center = controller.GetViewCenterPosition();
			var screenPos = (Vector2) IslandIsometryController.SceneRoot.IsoCamera.WorldToScreenPoint(center);
			var sellPrice = IsoItemStateService.GetSellPrice(isoItem);
			GridMap.Remove(isoItem);
			IsoItemViewControllerService.Remove(isoItem);
			GameStateService.Save(() =>
			{
				IsoItemStateService.Remove(isoItem);
				CurrencyStateService.AddCurrency(sellPrice);
			});
			HudViewControllerService
				.GetController(ResourceType.Flower)
				.UpdateResource(true);
			// The item object is still held here, so its origin can be used for the neighbour
			// update after removal.
			InjectionFactory.Create<UpdateConnectedNeighboursCommand>(isoItem, isoItem.Origin).Execute();
			ShowDoober(sellPrice, screenPos);
		}

		private void ShowDoober(CostConfig sellPrice, Vector2 screenPos)
		{
			var resource = sellPrice.ToDooberResource();
			ShowFloatingNumber(sellPrice);
			// The doober flies toward the resource counter without a flourish and without blocking
			// input, drawn at the island UI canvas's sorting order.
			var config = new DooberFlyConfig
			{
				Direction = DooberFlyDirection.ToResource,
				Resource = resource,
				ScreenPos = screenPos,
				SortingOrder = IslandUiController.SceneRoot.Canvas.sortingOrder,
				ShowFlourish = false,
				BlockInput = false
			};
			// The fly command's Execute result is run detached through StartAndCatch, so selling
			// does not wait for the animation.
			CoroutinesExtension
				.StartAndCatch(
					InjectionFactory
						.Create<ResourceDooberFlyCommand>(resource.Type, config)
						.Execute());
		}

		private void ShowFloatingNumber(CostConfig sellPrice)
		{
			// The floating text combines the flowers lost by selling with the sell price;
			// ShowFloatingNumberCommand drops any entry whose amount is zero.
			var toSpawn = new List<DooberResource>
			{
				isoItem.GetFlowersRemovedIfSold(),
				sellPrice.ToDooberResource()
			};
			InjectionFactory.Create<ShowFloatingNumberCommand>(toSpawn, isoItem).Execute();
		}
	}
}
