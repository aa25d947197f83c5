/*
 * Drives the scrolling shop list. It maps each item config to one of five card prototypes and
 * picks each cell's controller type from seasonal, built, locked and recently unlocked state. A
 * snapping controller centres the selection and reports the focused card. Init wires the
 * prototypes, the scroll rect and the snapping controller before the first UpdateData. The show
 * and hide sequences animate the active cards and switch the controller on or off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Shared;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
	public class ShopListController : ScrollRectController<IsoItemConfig, ShopCardController, ShopCard>
	{
		private ScrollRectSnappingController snappingController;

		private List<IsoItemConfig> cachedUnlockedItems;

		private int currentSelection;

		[Inject]
		public SceneStateService SceneStateService { get; set; }

		[Inject]
		public IsoItemStateService IsoItemStateService { get; set; }

		[Inject]
		public SeasonalStateService SeasonalStateService { get; set; }

		public void Init(
			ShopListView shopListView, 
			List<IsoItemConfig> data, 
			int selected,
			List<IsoItemConfig> cachedUnlockedItems
		)
		{
			// Keys match the types returned by GetCellViewControllerType, so each controller type
			// gets its own card prototype from the view.
			var cells = new Dictionary<Type, ShopCard>()
			{
				{ typeof(DefaultShopCardController), shopListView.DefaultShopCard },
				{ typeof(UnlockShopCardController), shopListView.UnlockShopCard },
				{ typeof(LockedShopCardController), shopListView.LockedShopCard },
				{ typeof(BuiltShopCardController), shopListView.BuiltShopCard },
				{ typeof(SeasonalShopCardController), shopListView.SeasonalShopCard }
			};
			// The scroll rect starts disabled here; ShowCardsSequence calls Enable once its card
			// animation completes.
			shopListView.ScrollRect.enabled = false;
			Init(shopListView.ScrollRect, cells);
			// Stored before UpdateData so that GetCellViewControllerType can see the cached
			// unlocked items when cells are assigned.
			this.cachedUnlockedItems = cachedUnlockedItems;
			UpdateData(data, selected);
		}

		public override void Init(ScrollRect scrollRect, Dictionary<Type, ShopCard> prototypeCells)
		{
			base.Init(scrollRect, prototypeCells);
			InitSnappingController();
		}

		public override void Dispose()
		{
			snappingController.Dispose();
			base.Dispose();
		}

		public void UpdateData(List<IsoItemConfig> data, int selected)
		{
			UpdateData(data);
			// The layout is refreshed before centring so the selected index is centred against the
			// new cells.
			snappingController.RefreshLayoutGroup();

			currentSelection = selected;
			CenterCell(currentSelection);
		}

		public override void Disable()
		{
			if (Enabled)
			{
				snappingController.StopAll();
				base.Disable();
			}
		}

		public int GetCurrentSelection()
		{
			var cell = snappingController.GetFocusedCell() as CellContainer<IsoItemConfig, ShopCardController, ShopCard>;
			// Falls back to index 0 when no cell is focused or the focused cell is not a shop cell
			// container.
			return cell == null ? 0 : cell.Index;
		}

		public ShopCard GetCurrentFocusedView()
		{
			var cell = snappingController.GetFocusedCell() as CellContainer<IsoItemConfig, ShopCardController, ShopCard>;
			if (cell != null)
			{
				var controller = cell.GetCellViewController();
				if (controller != null)
				{
					return controller.View;
				}
			}

			return null;
		}

		public Sequence ShowCardsSequence()
		{
			CenterCell(currentSelection);

			var cards = ActiveCards();
			var sequence = cards.ShowCardsSequence(ViewPort);
			sequence.OnComplete(Enable);
			return sequence;
		}

		public Sequence HideCardsSequence()
		{
			Disable();
			var cards = ActiveCards();
			return cards.HideCardsSequence(ViewPort);
		}

		protected override Type GetCellViewControllerType(IsoItemConfig config, int index)
		{
			// Checks run in priority order. A seasonal item gets a seasonal card even if it is
			// built or locked. Next, a building already present among the current iso items gets a
			// built card. Then locked items get locked cards, items in the cached unlocked list
			// get unlock cards, and everything else gets a default card.
			if (SeasonalStateService.IsSeasonalActive && SeasonalStateService.SeasonalState.Config.ContainsItem(config.Id))
			{
				return typeof(SeasonalShopCardController);
			}

			if (config.Category == IsoItemCategory.Building && IsoItemStateService.CurrentIsoItems.FindWithConfigId(config.Id).Any())
			{
				return typeof(BuiltShopCardController);
			}

			if (!SceneStateService.IsIsoItemUnlocked(config))
			{
				return typeof(LockedShopCardController);
			}

			if (cachedUnlockedItems != null && cachedUnlockedItems.Contains(config))
			{
				return typeof(UnlockShopCardController);
			}

			return typeof(DefaultShopCardController);
		}

		private void InitSnappingController()
		{
			// The touch receiver and snapping controller are created only once; later Init calls
			// only re-run snappingController.Init.
			if (snappingController == null)
			{
				TouchInteractionReceiver touchInteractionReceiver = ScrollRect.gameObject.AddComponent<TouchInteractionReceiver>();
				snappingController = InjectionFactory.Create<ScrollRectSnappingController>(this, touchInteractionReceiver);
			}

			snappingController.Init();
		}

		private IEnumerable<IListCard> ActiveCards()
		{
			// Copies the active cells with ToArray, then takes each cell's card view as an
			// IListCard for the show and hide animations.
			return GetActiveCells().ToArray().Cast<CellContainer<IsoItemConfig, ShopCardController, ShopCard>>().Select(activeCell => activeCell.GetCellViewController().View).Cast<IListCard>();
		}
	}
}
