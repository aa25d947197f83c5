/*
 * Drives the island's photobook button: it shows the button only while the photobook is
 * accessible, badges it with a puzzle count, and opens the photobook on click.
 */
namespace Alsanor.Adv5.Island {
	using Core;
	using Services;
	
	public class PhotobookButtonViewController : NotificationButtonViewController {
	    [Inject]
	    public PhotobookStateService PhotobookStateService { private get; set; }

	    [Inject]
	    public TutorialStateService TutorialStateService { private get; set; }

	    public override void Init(NotificationButtonView view) {
	        base.Init(view);
	        Refresh();
	    }
	
	    public void Refresh() {
	        view.transform.parent.gameObject.SetActive(PhotobookStateService.IsPhotobookAccessable());
            // Until the photobook tutorial has been seen, the badge shows 1 whatever the real
            // number of unfinished puzzles is.
            var unfinishedPuzzles = TutorialStateService.HasSeenPhotobookTutorial() ? PhotobookStateService.UnfinishedPuzzles : 1;
            notificationBadgeController.Display(unfinishedPuzzles, true);
	    }

		protected override void OnButtonClicked() {
			InjectionFactory.Create<OpenPhotobookCommand>(view.ButtonTransform).Execute();
		}
	}
}
