/*
 * Matches any touch, even one on nothing, while the selected item is in placement mode, and then
 * does nothing, so the touch is consumed there.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class AbortWhilePlacing : IIsoItemSelection
	{
		[Inject] public InjectionFactory InjectionFactory { get; set; }
		[Inject] public SelectedIsoItemProvider SelectedIsoItemProvider { get; set; }

		public AbortWhilePlacing()
		{
		}

		public bool DoesRespond(IsoItemState isoItem)
		{
			IsoItemState selectedIsoItem = SelectedIsoItemProvider.SelectedIsoItem;
			return selectedIsoItem != null && selectedIsoItem.IsInPlacementMode;
		}

		public void Respond(IsoItemState isoItem)
		{
		}
	}
}
