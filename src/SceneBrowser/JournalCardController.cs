/*
 * Drives the journal card that sits in front of the scene cards. It labels the chapter and reports
 * a click on either the button or the card as a journal selection for that chapter. It fills the
 * subtitle only after the chapter's journal texts are downloaded. Init must run before Setup, and
 * Setup must run before a click or a download uses the chapter.
 */
using System;
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Journal;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.SceneBrowser
{
    public class JournalCardController : SceneBrowserCardController
    {
        private JournalCard view;
        private Action<int> onJournalSelected;
        private int currentChapter;

        public JournalCardController()
        {
        }

        public void Init(SceneBrowserCard baseView,
            UnityEngine.RectTransform leftCardPosition,
            UnityEngine.RectTransform rightCardPosition,
            Action<int> onJournalSelected)
        {
            // The shared Init runs first so the base class can reset and slide this view.
            Init(baseView, leftCardPosition, rightCardPosition);
            view = (JournalCard) baseView;
            this.onJournalSelected = onJournalSelected;
            view.ButtonText.text = LocalisationService.GetText("popup.scene_browser.journal_open_button");
        }

        private void AddListeners()
        {
            view.Button.onClick.AddListener((() => InvokeJournalSelected()));
            // Both the play button and the card surface report the chapter saved by the latest
            // Setup.
            view.CardButton.onClick.AddListener(eventData => InvokeJournalSelected());
        }

        private void RemoveListeners()
        {
            view.Button.onClick.RemoveAllListeners();
            view.CardButton.onClick.RemoveAllListeners();
        }

        private void InvokeJournalSelected()
        {
            onJournalSelected.Invoke(currentChapter);
        }

        public override void Dispose()
        {
            base.Dispose();
            // The base Dispose makes the card visible again before the click handlers are dropped.
            RemoveListeners();
        }

        public void Setup(int chapterNumber)
        {
            currentChapter = chapterNumber;
            UpdateChapterTitleText(chapterNumber);
            // The subtitle stays blank until DownloadAndUpdateSubtitle finishes. Old handlers are
            // removed before new ones are added, so repeated Setup calls never stack click
            // handlers.
            UpdateChapterSubTitleText(false);
            RemoveListeners();
            AddListeners();
        }

        public void SetVisible(bool visible)
        {
            // Toggles the parent cell rather than the card, so the whole slot in the list is shown
            // or hidden.
            view.transform.parent.gameObject.SetActive(visible);
        }

        public IEnumerator DownloadAndUpdateSubtitle()
        {
            // The chapter id is read when the method is called, so a later Setup does not change
            // which chapter is downloaded.
            var chapterId = currentChapter.ToChapterId();

            return InjectionFactory.Create<DownloadJournalLocalesCommand>(chapterId)
                .Execute()
                .ContinueWith(() =>
                {
                    UpdateChapterSubTitleText(true);
                });
        }

        public int GetChapter()
        {
            return currentChapter;
        }

        private void UpdateChapterTitleText(int chapterNumber)
        {
            view.ChapterText.text = LocalisationService.GetText("popup.scene_browser.journal_count", "amount",
                chapterNumber);
        }

        private void UpdateChapterSubTitleText(bool downloadComplete)
        {
            view.ChapterTitleText.text = downloadComplete
                ? LocalisationService.GetJournalText("journal.subtitle")
                : string.Empty;
        }
    }
}
