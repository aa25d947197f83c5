/*
 * Plays the feedback after an island item is handled by the seasonal collection. When the item
 * itself was added, it reads the currency to add and, if positive, shows a floating number, flies
 * doobers from the item's screen position and then refreshes the seasonal progress button. When
 * only a reward was added, the button is refreshed at once; otherwise nothing happens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using static Alsanor.Coroutines.Coroutines;

namespace Alsanor.Adv5.Island
{
	public class ShowAddingSeasonalCommand : ICommandAsync
	{
		private readonly IsoItemState isoItem;
		private readonly bool itemWasAddedToCollection;
		private readonly bool rewardWasAddedToCollection;
		
		[Inject] public SeasonalStateService SeasonalStateService { private get; set; }
		[Inject] public IslandUIController IslandUiController { private get; set; }
		[Inject] public IsoItemViewControllerService IsoItemViewControllerService { private get; set; }
		[Inject] public IslandIsometryController IslandIsometryController { private get; set; }
		[Inject] public InjectionFactory InjectionFactory { private get; set; }
		[Inject] public SeasonalSpriteRegistry SeasonalSpriteRegistry { private get; set; }
		[Inject] public SceneLoader SceneLoader { private get; set; }

		public ShowAddingSeasonalCommand(IsoItemState isoItem, bool itemWasAddedToCollection, bool rewardWasAddedToCollection)
		{
			this.rewardWasAddedToCollection = rewardWasAddedToCollection;
			this.itemWasAddedToCollection = itemWasAddedToCollection;
			this.isoItem = isoItem;
		}

		public IEnumerator Execute()
		{
			if (itemWasAddedToCollection)
			{
				var resource = SeasonalStateService.GetCurrencyToBeAdded(isoItem);
				// A zero or negative amount shows nothing and does not refresh the progress
				// button, even though the item was added.
				if (resource.Amount > 0)
				{
					var resources = new List<DooberResource>();
					resources.Add(resource);
					ShowFloatingNumber(resources);
					return ShowDoobers(resource).ContinueWith(TryUpdateSeasonalProgressButton);
				}
			}
			else if (rewardWasAddedToCollection)
			{
				TryUpdateSeasonalProgressButton();
			}

			return Empty();
		}

		private IEnumerator ShowDoobers(DooberResource resource)
		{
			var view = IsoItemViewControllerService.GetViewController(isoItem);
			var worldPosition = view.GetViewCenterPosition();
			// The item view's centre is projected through the isometry camera so the doobers start
			// where the item appears on screen.
			var screenPos = (Vector2)IslandIsometryController.SceneRoot.IsoCamera.WorldToScreenPoint(worldPosition);
			var doobersConfig = new DooberFlyConfig
			{
				Direction = DooberFlyDirection.ToResource,
				Resource = resource,
				ScreenPos = screenPos,
				SortingOrder = IslandUiController.SceneRoot.Canvas.sortingOrder,
				ShowFlourish = true,
				KeepCollision = false,
				BlockInput = false
			};

			var sprite = SeasonalSpriteRegistry.GetSprite("seasonal_icon_filled");
			return InjectionFactory.Create<ResourceDooberFlyCommand>(resource.Type, doobersConfig, sprite).Execute();
		}

		private void TryUpdateSeasonalProgressButton()
		{
			// The button is refreshed only while the island UI scene is visible.
			if (SceneLoader.IsVisible<IslandUIRoot>())
			{
				IslandUiController.UpdateSeasonalProgressButton();
			}
		}

		private void ShowFloatingNumber(List<DooberResource> resources)
		{
			InjectionFactory.Create<ShowFloatingNumberCommand>(resources, isoItem).Execute();
		}
	}
}
