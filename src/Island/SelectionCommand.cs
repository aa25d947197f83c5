/*
 * Selects an iso item. Its view is marked selected, and the item and its construction visuals are
 * raised to the top sorting order. It is then recorded as the selected item, and the side UI and
 * tooltips give way to its context menu. Connected neighbours at its origin are refreshed and the
 * selection sound plays. An item of size 1 that was just placed from the shop also zooms the
 * camera in.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class SelectionCommand : ICommand
	{
		/// <summary>
		/// Normalized zoom target, compared against GetNormalizedZoomValue before zooming.
		/// </summary>
		public const float IsoItemZoomValue = 0.25f;

		private const int IsoItemSizeToZoomIn = 1;

		private readonly IsoItemState isoItem;
		private readonly bool isPlacedFromShop;

		[Inject]
		public IsoItemViewControllerService IsoItemViewControllerService { private get; set; }

		[Inject]
		public SelectedIsoItemProvider SelectedIsoItemProvider { private get; set; }

		[Inject]
		public IslandContextMenuController IslandContextMenuController { private get; set; }

		[Inject]
		public IslandTooltipsController IslandTooltipsController { private get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		public AudioService AudioService { private get; set; }

		[Inject]
		public IslandConstructionController IslandConstructionController { private get; set; }

		[Inject]
		public IslandIsometryController IslandIsometryController { private get; set; }

		public SelectionCommand(IsoItemState isoItem, bool isPlacedFromShop)
			: this(isoItem)
		{
			this.isPlacedFromShop = isPlacedFromShop;
		}

		/// <summary>
		/// This constructor leaves isPlacedFromShop false, so the zoom in TryZoomingIn never
		/// triggers for it.
		/// </summary>
		public SelectionCommand(IsoItemState isoItem)
		{
			this.isoItem = isoItem;
		}

		public void Execute()
		{
			var topMostOrder = Grid.SortingOrderMax();
			var controller = IsoItemViewControllerService.GetViewController(isoItem);
			controller.Select();
			controller.SetSortingOrder(topMostOrder);
			IslandConstructionController.SetSortingOrder(isoItem, topMostOrder);
			// TempPosition is reset to the item's current origin on every selection.
			isoItem.TempPosition = isoItem.Origin;
			SelectedIsoItemProvider.SelectedIsoItem = isoItem;
			IslandTooltipsController.Refresh();
			InjectionFactory.Create<HideIslandSideUICommand>().Execute();
			InjectionFactory.Create<UpdateConnectedNeighboursCommand>(isoItem, isoItem.Origin).Execute();
			IslandContextMenuController.Display(isoItem);
			IslandTooltipsController.Hide();
			TryZoomingIn();
			AudioService.PlaySFX(AudioId.iso_item_select);
		}

		private void TryZoomingIn()
		{
			// Zoom happens only when the view is zoomed out beyond 0.25. For example, a normalized
			// zoom of 0.6 is zoomed to 0.25 with the 0.4 argument, while 0.2 is left as it is.
			if (isPlacedFromShop && 
			    isoItem.Config.Size == IsoItemSizeToZoomIn && 
			    IslandIsometryController.GetNormalizedZoomValue() > IsoItemZoomValue)
			{
				IslandIsometryController.Zoom(IsoItemZoomValue, 0.4f);
			}
		}
	}
}
