using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	/// <summary>
	/// Asks the item's view controller to show unselectable feedback and changes no state.
	/// </summary>
	public class ShowUnselectableCommand : ICommand
	{
		private readonly IsoItemState isoItem;

		[Inject]
		public IsoItemViewControllerService IsoItemViewControllerService { get; set; }

		public ShowUnselectableCommand(IsoItemState isoItem)
		{
			this.isoItem = isoItem;
		}

		public void Execute()
		{
			var viewController = IsoItemViewControllerService.GetViewController(isoItem);
			viewController.ShowUnselectable();
		}
	}
}
