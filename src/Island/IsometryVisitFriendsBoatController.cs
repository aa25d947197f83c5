/*
 * Places the visit-friends boat at its grid origin and loads a country flag texture onto its flag
 * renderer. Sorting order, selection, deselection and disposal are overridden as no-ops.
 */
using UnityEngine;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using CoroutinesExtension = Alsanor.Adv5.Core.CoroutinesExtension;

namespace Alsanor.Adv5.Island
{
	public class IsometryVisitFriendsBoatController : IsoItemViewController
	{
		private IsometryVisitFriendsBoatView boatView;

		[Inject] public FlagService FlagService { private get; set; }

		public void Init(IsometryVisitFriendsBoatView view, IsoItemState isoItem)
		{
			boatView = view;
			base.Init(view, isoItem);
		}

	    protected override void Setup(Sprite[] frames)
	    {
		    boatView.transform.position = Grid.GridToWorldPosition(IsoItem.Origin);
		    // The empty Catch handler swallows load errors; the texture is set only if the view
		    // still exists and the load returned a value.
		    Coroutines.Coroutines.Start(Coroutines.Coroutines.Catch(
			    Coroutines.Coroutines.ContinueWith(FlagService.LoadCountyFlag(), 
				    result => {
						if (boatView != null && result.HasValue) {
							boatView.Flag.material.mainTexture = result.Value;
					    }
				    }),
			    exception => {}));
	    }

		public override void SetSortingOrder(int sortingOrder) {}

		public override void Select() {}

		public override void Deselect() {}

		public override void Dispose() {}

	}
}
