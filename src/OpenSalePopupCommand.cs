/*
 * Loads the sale popup scene additively. Once its controller is available, it calls
 * InitAndAwaitClose with null and whether the popup was opened from the island sale button.
 */
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;

public class OpenSalePopupCommand : ICommand
{
	private readonly bool openedFromButton;

	public OpenSalePopupCommand(bool openedFromButton)
	{
		this.openedFromButton = openedFromButton;
	}

	[Inject]
	public PopupLoader PopupLoader { private get; set; }

	public void Execute()
	{
		PopupLoader.Load<SalePopupRoot, SalePopupController>(LoadSceneMode.Additive, true, controller => controller.InitAndAwaitClose(null, openedFromButton));
	}
}
