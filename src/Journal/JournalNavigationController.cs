/*
 * Sets up the journal's navigation in one of two modes. When chapter selection is allowed, it
 * shows a close button and a chapter selection controller set to the latest and current chapter.
 * Otherwise it shows a highlighted continue button that fades in. AddListeners must run after
 * Init, because the chapter-change callback is attached only if the selection controller exists.
 * HideAndAwait removes the highlight, fades the continue button out if it is visible, and waits
 * only for the selection controller to hide.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.SceneBrowser;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Journal
{
    public class JournalNavigationController : IDisposable
    {
        private readonly JournalNavigationView view;

        /// <summary>
        /// This is null in continue mode, which is why Display, HideAndAwait and AddListeners check
        /// for it.
        /// </summary>
        private ChapterSelectionViewController chapterSelectionViewController;

        public JournalNavigationController(JournalNavigationView view)
        {
            this.view = view;
        }

        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public SceneStateService SceneStateService { private get; set; }

        public void Init(int chapterNumber, bool allowChapterSelection)
        {
            view.CloseButtonContainer.SetActive(allowChapterSelection);
            view.ChapterSelectionView.gameObject.SetActive(allowChapterSelection);
            // The continue container starts inactive in both modes and is turned on only in the
            // else branch.
            view.ContineButtonContainer.gameObject.SetActive(false);

            if (allowChapterSelection)
            {
                InitChapterSelectionController(chapterNumber);
            }
            else
            {
                InitButtonText();
                view.ContineButtonContainer.gameObject.SetActive(true);
                view.ContineButtonContainer.alpha = 0;
                // Fades from 0 to 1 over 0.5 s after a 0.5 s delay, so the button is fully visible
                // one second after Init.
                view.ContineButtonContainer.DOFade(1, 0.5f).SetDelay(0.5f);
                view.ContinueButton.gameObject.AddButtonHighlight();
            }
        }

        public void Display()
        {
            if (chapterSelectionViewController != null)
            {
                chapterSelectionViewController.Display();
            }
        }

        public IEnumerator HideAndAwait()
        {
            view.ContinueButton.gameObject.RemoveButtonHighlight();
            // The continue fade is not awaited. Only the selection controller's hide is returned
            // for waiting.
            if (view.ContineButtonContainer.alpha > 0.0f)
            {
                view.ContineButtonContainer.DOFade(0, 0.5f);
            }

            if (chapterSelectionViewController != null)
            {
                return chapterSelectionViewController.Hide().Await();
            }

            return Coroutines.Coroutines.Empty();
        }

        public void AddListeners(UnityAction onCloseAction, Action<int, int> onChapterChanged)
        {
            view.CloseButton.onClick.AddListener(onCloseAction);
            // Both buttons trigger the same close action. Only one of them is active, depending on
            // the mode chosen in Init.
            view.ContinueButton.onClick.AddListener(onCloseAction);
            if (chapterSelectionViewController != null)
            {
                chapterSelectionViewController.SetListener(onChapterChanged);
            }
        }

        private void InitChapterSelectionController(int chapterNumber)
        {
            chapterSelectionViewController = InjectionFactory.Create<ChapterSelectionViewController>();
            chapterSelectionViewController.Init(view.ChapterSelectionView);

            var latestChapterNumber = SceneStateService.GetLatestChapterNumber();
            chapterSelectionViewController.SetLatestChapter(latestChapterNumber);

            chapterSelectionViewController.SetCurrentChapterNumber(chapterNumber);
        }

        private void InitButtonText()
        {
            view.ContinueButtonText.text = LocalisationService.GetText("popup.journal.continuechapter");
        }

        public void Dispose()
        {
            // The selection controller is disposed and then released. The button listeners stay
            // attached.
            chapterSelectionViewController.SafeDispose();
            chapterSelectionViewController = null;
        }
    }
}
