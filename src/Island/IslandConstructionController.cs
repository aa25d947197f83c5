using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
	/// <summary>
	/// Island construction controller.
	/// The injected construction controller it shows / hides construction foundations around isoitems.
	/// It also handles upgrading isoitems to a new level.
	/// </summary>
	public class IslandConstructionController : Core.SceneController<IslandConstructionController, IslandConstructionRoot>
	{
		/// <summary>
		/// Sizes 1 to 3 pick index Size - 1, and larger sizes pick the last prefab. Size must be at
		/// least 1.
		/// </summary>
		private const int InitialConstructionMaxSize = 3;
		/// <summary>
		/// Same rule with a cut-off of 4.
		/// </summary>
		private const int UpgradeConstructionMaxSize = 4;
		/// <summary>
		/// Holds one construction controller per iso item.
		/// </summary>
		private readonly Dictionary<IsoItemState, IsoItemConstructionViewController> controllers = new Dictionary<IsoItemState, IsoItemConstructionViewController>();

		//injections
		[Inject]
		public IsoItemViewControllerService IsoItemViewControllerService { get; set; }

		[Inject]
		public IsoItemStateService IsoItemStateService { get; set; }

		[Inject]
		public VisitFriendsStateService VisitFriendsStateService { get; set; }

		public IslandConstructionController()
		{
		}

		public override IEnumerator Init()
		{
			// Hides every template prefab held by the root.
			foreach (var prefab in SceneRoot.InitialConstructionPrefabs)
			{
				prefab.SetActive(false);
			}

			foreach (var prefab in SceneRoot.UpgradeConstructionPrefabs)
			{
				prefab.SetActive(false);
			}

			foreach (var prefab in SceneRoot.LandmarkConstructionPrefabs)
			{
				prefab.SetActive(false);
			}
			return base.Init();
		}

		/// <summary>
		/// Registers items at level 0 and items with an upgrade in progress, provided they use
		/// construction.
		/// </summary>
		public void InitConstruction()
		{
			foreach (var isoItem in IsoItemStateService.CurrentIsoItems)
			{
				//ignore those who aren't in the upgrade / construction flow
				if (!isoItem.IsUpgradeInProgress && isoItem.Level != 0)
				{
					continue;
				}

				if (isoItem.UsesConstruction())
				{
					this.AddConstruction(isoItem);
				}	
			}
		}
	
		public override void Dispose()
		{
			foreach (var keyValuePair in controllers)
			{
				keyValuePair.Value.Dispose();
			}
			// Every controller is disposed before the map is cleared, and base.Dispose runs last.
			this.controllers.Clear();
			base.Dispose();
		}

		public void AddConstruction(IsoItemState isoItem)
		{
			//don't add if already in list
			if (controllers.ContainsKey(isoItem))
			{
				return;
			}

			// The last argument passed to Init is false while a friend visit is active.
			var isVisiting = VisitFriendsStateService.IsVisitActive();
			var view = this.IsoItemViewControllerService.GetViewController(isoItem);
			var controller = InjectionFactory.Create<IsoItemConstructionViewController>();
			//initial construction
			if (isoItem.Level == 0)
			{
				controller.InitInitial(isoItem, view, this.GetInitialConstructionPrefab (isoItem, view.View), !isVisiting);
			}
			//upgrade construction
			else
			{
				controller.InitUpgrade(isoItem, view, this.GetUpgradeConstructionPrefab (isoItem, view.View), !isVisiting);
			}

			// Registered only after Init returns, so an Init that throws leaves nothing
			// registered.
			controllers.Add(isoItem, controller);
		}

		public void RemoveConstruction(IsoItemState isoItem)
		{
			//don't remove what we don't have
			if (controllers.ContainsKey(isoItem))
			{
				var controller = controllers[isoItem];
				// The entry is removed at once, while the controller is disposed only after its
				// RemoveConstruction sequence completes.
				controllers.Remove(isoItem);
				controller.RemoveConstruction().ContinueWith(() =>
				{
					controller.Dispose();
				}).StartAndCatch();
			}	
		}

		public IsoItemConstructionViewController GetContructionController(IsoItemState isoItem)
		{
			IsoItemConstructionViewController ret = null;
			controllers.TryGetValue (isoItem, out ret);
			// Returns null when the item has no construction.
			return ret;
		}

		public void SetSortingOrder(IsoItemState isoItem, int sortingOrder)
		{
			//don't update what we don't have
			if (controllers.ContainsKey(isoItem))
			{
				var controller = controllers[isoItem];
				controller.SetSortingOrder(sortingOrder);
			}	
		}		

		//gets the correct prefab to use based on the state and the view's size
		private IsoItemConstructionView GetInitialConstructionPrefab(IsoItemState state, IsoItemView view)
		{
			if(state.Config.Category == IsoItemCategory.Landmark)
			{
				// Landmarks always use the first landmark prefab, whatever their size.
				return CreateConstructionView(SceneRoot.LandmarkConstructionPrefabs[0], view);
			}

			var index = state.Config.Size > InitialConstructionMaxSize ? SceneRoot.InitialConstructionPrefabs.Count - 1 : state.Config.Size - 1;
			var prefab = SceneRoot.InitialConstructionPrefabs[index];
			return CreateConstructionView(prefab, view);
		}

		//gets the correct prefab to use based on the state and the view's size
		private IsoItemConstructionView GetUpgradeConstructionPrefab(IsoItemState state, IsoItemView view)
		{
			if(state.Config.Category == IsoItemCategory.Landmark)
			{
				return CreateConstructionView(SceneRoot.LandmarkConstructionPrefabs[0], view);
			}

			var index = state.Config.Size > UpgradeConstructionMaxSize ? SceneRoot.UpgradeConstructionPrefabs.Count - 1 : state.Config.Size - 1;
			var prefab = SceneRoot.UpgradeConstructionPrefabs[index];
			return CreateConstructionView(prefab, view);
		}

		private IsoItemConstructionView CreateConstructionView(GameObject prefab, IsoItemView view)
		{
			//we need to copy the transform from the original object and use it for cloning
			var transform = prefab.transform.Clone(view.Item.transform, true, false);
			// Places the clone at the item's origin at unit scale.
			transform.localPosition = Vector3.zero;
			transform.localScale = Vector3.one;

			//component is actual component type instance
			return transform.GetComponent<IsoItemConstructionView> ();
		}
	}
}
