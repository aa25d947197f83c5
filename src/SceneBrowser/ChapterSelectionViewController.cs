/*
 * Runs the chapter selection strip. Init hides it and creates one ChapterViewController per
 * chapter view. SetLatestChapter sets the highest playable chapter, and SetCurrentChapterNumber
 * clamps the number and redraws every slot around it. Arrow and slot clicks go through
 * GoToChapter, which reports a real change with its direction. Init must run before SetListener,
 * which needs the controllers, and SetLatestChapter must run before SetCurrentChapterNumber, whose
 * clamp uses it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.SceneBrowser
{
    public class ChapterSelectionViewController : IDisposable
    {
        /// <summary>
        /// Slot i shows chapter current + i - 2. With five slots and current chapter 4, they show
        /// 2, 3, 4, 5 and 6, so the third slot holds the current chapter.
        /// </summary>
        private const int chapterViewControllerOffset = -2;

        private Action<int, int> onChapterChanged;
        private ChapterSelectionView view;
        private List<ChapterViewController> chapterViewControllers;
        private int currentChapterNumber;
        private int maxActiveChapter;

        [Inject] public SceneStateService SceneStateService { private get; set; }

        public void Init(ChapterSelectionView view)
        {
            this.view = view;
            HideImmediate();
            InitChapterViewControllers();
        }

        public void Display()
        {
            // Input is blocked during the 0.2 s slide up to y = 0 and turned back on when it ends.
            DOTween.Sequence()
                .AppendCallback(() => { view.CanvasGroup.interactable = false; })
                .Append(view.RectTransform.DOAnchorPosY(0f, 0.2f))
                .AppendCallback(() => { view.CanvasGroup.interactable = true; });
        }

        public Sequence Hide()
        {
            // Returns the sequence so callers can wait on it; interaction stays off after the
            // slide to y = -150.
            return DOTween.Sequence()
                .AppendCallback(() => { view.CanvasGroup.interactable = false; })
                .Append(view.RectTransform.DOAnchorPosY(-150f, 0.2f));
        }

        public void SetLatestChapter(int latestChapter)
        {
            maxActiveChapter = latestChapter;
        }

        public void SetCurrentChapterNumber(int i)
        {
            // For example, 0 becomes 1, and 9 becomes 6 when the latest chapter is 6.
            currentChapterNumber = Mathf.Clamp(i, 1, maxActiveChapter);
            UpdateAllChapterViewControllers();
            UpdateButtons();
        }

        public void SetListener(Action<int, int> onChapterChanged)
        {
            // Old listeners are removed first so repeated calls do not stack handlers.
            view.RemoveAllButtonListeners();

            this.onChapterChanged = onChapterChanged;

            view.NextButton.onClick.AddListener(GoToNextChapter);
            view.PreviousButton.onClick.AddListener(GotToPreviousChapter);

            foreach (var chapter in chapterViewControllers)
                chapter.SetListener(GoToChapter);
        }

        public void Dispose()
        {
            chapterViewControllers.ForEach(chapterController => chapterController.SafeDispose());
            onChapterChanged = null;
        }

        private void HideImmediate()
        {
            view.CanvasGroup.interactable = false;
            view.RectTransform.anchoredPosition = new Vector2(view.RectTransform.anchoredPosition.x, -150f);
        }

        private void InitChapterViewControllers()
        {
            chapterViewControllers = new List<ChapterViewController>();

            foreach (var chapterView in view.Chapters)
            {
                var controller = new ChapterViewController(chapterView, view.ProgressColor);
                chapterViewControllers.Add(controller);
            }
        }

        private void GoToNextChapter()
        {
            GoToChapter(currentChapterNumber + 1);
        }

        private void GotToPreviousChapter()
        {
            GoToChapter(currentChapterNumber - 1);
        }

        private void GoToChapter(int chapterNumber)
        {
            var oldChapterNumber = currentChapterNumber;
            SetCurrentChapterNumber(chapterNumber);
            // Uses the clamped number, so clicking a locked slot moves to the latest chapter, and
            // nothing is reported when the number stays the same.
            InvokeChapterChanged(currentChapterNumber, oldChapterNumber);
        }

        private void InvokeChapterChanged(int newChapterNumber, int oldChapterNumber)
        {
            if (newChapterNumber != oldChapterNumber)
            {
                // Direction is +1 toward later chapters and -1 toward earlier ones: going from 3
                // to 5 gives +1.
                var direction = Math.Sign(newChapterNumber - oldChapterNumber);
                onChapterChanged.SafeInvoke(newChapterNumber, direction);
            }
        }

        private void UpdateAllChapterViewControllers()
        {
            for (var i = 0; i < chapterViewControllers.Count; i++)
                UpdateChapterViewController(i);
        }

        private void UpdateButtons()
        {
            // Previous turns off at chapter 1 and next turns off at the latest chapter.
            view.PreviousButton.interactable = currentChapterNumber > 1;
            view.NextButton.interactable = currentChapterNumber < maxActiveChapter;
        }

        private void UpdateChapterViewController(int chapterViewControllerIndex)
        {
            var chapterController = chapterViewControllers[chapterViewControllerIndex];
            var chapterNumber = currentChapterNumber + chapterViewControllerIndex + chapterViewControllerOffset;

            chapterController.SetChapter(chapterNumber);

            // Slots below chapter 1 are hidden and slots past the latest chapter are locked; only
            // the rest read progress from the service.
            if (chapterNumber < 1)
            {
                chapterController.ShowDisabled();
            }
            else if (IsChapterLocked(chapterNumber))
            {
                chapterController.ShowChapterLocked();
            }
            else
            {
                var progress = SceneStateService.GetChapterProgress(chapterNumber);
                chapterController.SetChapterProgress(progress);

                if (IsChapterMastered(progress, chapterNumber))
                    chapterController.ShowChapterMastered();
                else
                    chapterController.ShowChapterActive();
            }
        }

        private bool IsChapterLocked(int chapterNumber)
        {
            return chapterNumber > maxActiveChapter;
        }

        private bool IsChapterMastered(float progress, int chapterNumber)
        {
            // Mastery needs both full progress and the service's mastered flag; progress 1 alone
            // still shows the active look.
            return progress >= 1f &&
                   SceneStateService.HasMasteredAdventureScene(chapterNumber);
        }
    }
}
