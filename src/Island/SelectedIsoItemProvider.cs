/*
 * Holds the selected item shared by all handlers and controllers, which treat null as no
 * selection.
 */
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class SelectedIsoItemProvider
	{
		public IsoItemState SelectedIsoItem;

		public SelectedIsoItemProvider()
		{
		}
	}
}
