/*
 * Shows the chapter's title, subtitle and body text in the journal. Each load makes the text
 * invisible and shows a spinner. It then runs a command that downloads the journal locales for the
 * chapter id and fills the three text fields from the localisation service. Finally it fades the
 * text in over FadeInDuration and hides the spinner.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using DG.Tweening;
using UnityEngine;

namespace Alsanor.Adv5.Journal
{
    public class JournalDescriptionController : JournalContentSubController
    {
        private const float FadeInDuration = 0.2f;

        private readonly JournalDescriptionView view;

        public JournalDescriptionController(JournalDescriptionView view)
        {
            this.view = view;
        }

        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        [Inject]
        public AssetBundleService AssetBundleService { private get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        protected override IEnumerator LoadAsync()
        {
            return Coroutines.Coroutines.Empty()
                .ContinueWith(() => HideText())
                .ContinueWith(() => InjectionFactory.Create<DownloadJournalLocalesCommand>(chapterId).Execute())
                .ContinueWith(() => UpdateText())
                .ContinueWith(() => ShowText());
        }

        private void HideText()
        {
            // The text is hidden by zeroing the canvas group's alpha, so the objects stay active
            // during the download.
            view.CanvasGroup.alpha = 0;
            view.Spinner.SetActive(true);
        }

        private void ShowText()
        {
            // The tween starts from the current alpha, which HideText set to 0. It is not awaited,
            // so the spinner turns off at once.
            DOTween.To(f => view.CanvasGroup.alpha = f, view.CanvasGroup.alpha, 1, FadeInDuration);
            view.Spinner.SetActive(false);
        }

        private void UpdateText()
        {
            // The title uses the general text lookup, with the chapter number filling its "number"
            // parameter. The subtitle and body use GetJournalText, which is read only after the
            // locale download step.
            view.TitleText.text = LocalisationService.GetText("popup.journal.chapterheader", "number", chapterNumber);
            view.SubTitleText.text = LocalisationService.GetJournalText("journal.subtitle");
            view.BodyText.text = LocalisationService.GetJournalText("journal.text");
        }
    }
}
