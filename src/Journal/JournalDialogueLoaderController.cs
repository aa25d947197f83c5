/*
 * Controls a loading overlay that the popup shares with the clue controllers. Init hides it and
 * sets its localised message. Display shows it with a fade-in, and Hide deactivates it at once
 * without a fade.
 */
using DG.Tweening;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Journal
{
    public class JournalDialogueLoaderController
    {
        private readonly JournalDialogueLoaderView view;

        public JournalDialogueLoaderController(JournalDialogueLoaderView view)
        {
            this.view = view;
        }

        [Inject]
        public LocalisationService LocalisationService { protected get; set; }

        public void Init()
        {
            view.gameObject.SetActive(false);
            view.Description.text = LocalisationService.GetText("popup.journal.replaydialogues.loading");
        }

        public void Display()
        {
            // Alpha is reset before activation, so the overlay does not flash at full opacity
            // before the 0.25 s fade starts.
            view.CanvasGroup.alpha = 0;
            view.gameObject.SetActive(true);
            view.CanvasGroup.DOFade(1, 0.25f);
        }

        public void Hide()
        {
            view.gameObject.SetActive(false);
        }
    }
}
