/*
 * Drives the plane item's view. The view's collider stays disabled until the network config load
 * finishes with a value. Selecting the plane opens the network popup. Dispose stops the pending
 * load.
 */
using UnityEngine;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Adv5.Core;
using CoroutinesExtension = Alsanor.Adv5.Core.CoroutinesExtension;

namespace Alsanor.Adv5.Island
{
	public class IsometryPlaneViewController : IsoItemViewController
	{
		[Inject] public AlsanorNetworkConfigService AlsanorNetworkConfigService { private get; set; }
		[Inject] public InjectionFactory InjectionFactory { private get; set; }

		private IsometryPlaneView planeView;
		private Future<object> loadingFuture;

		public void Init(IsometryPlaneView view, IsoItemState isoItem)
		{
			planeView = view;
			planeView.Collider.enabled = false;
			base.Init(view, isoItem);

			loadingFuture = CoroutinesExtension.StartAndCatch(
				Coroutines.Coroutines.ContinueWith(AlsanorNetworkConfigService.LoadConfig(),
					(result) => {
						// The planeView check guards against a callback that arrives after the
						// view is gone; a load that returns no value leaves the collider disabled.
						if (result.HasValue && planeView != null) {
							planeView.Collider.enabled = true;
						}
					}));
		}

		public override void Select()
		{
			base.Select();
			InjectionFactory.Create<OpenAlsanorNetworkPopupCommand>().Execute();
		}

		protected override void Setup(Sprite[] frames)
		{
			planeView.transform.position = Grid.GridToWorldPosition(IsoItem.Origin);
		}

		public override void Dispose()
		{
			// Stopping the load here keeps its callback from running after disposal.
			loadingFuture.SafeDispose();

			base.Dispose();
		}
	}
}
