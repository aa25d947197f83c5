/*
 * Controls the screen that gates travel to the next chapter. SetLatestChapter finds the next
 * chapter and, if it is available, its first scene and whether the player has enough flowers or
 * stars for it. Display uses that state to pick the requirements panel or the coming-soon panel,
 * then animates the screen in. Hide animates out and deactivates the object only once the hidden
 * animator state is reached. Init writes the fixed texts, AddListeners wires the buttons and
 * Dispose removes them.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.SceneBrowser
{
    public class TravelRequirementsViewController : IDisposable
    {
        [Inject] public SceneStateService SceneStateService { private get; set; }
        [Inject] public SceneConfigService SceneConfigService { private get; set; }
        [Inject] public LocalisationService LocalisationService { private get; set; }
        [Inject] public InjectionFactory InjectionFactory { private get; set; }
        [Inject] public ChapterConfigService ChapterConfigService { private get; set; }
        
        /// <summary>
        /// Follows hierarchy activation, so it stays true throughout the hide animation until the
        /// final deactivation step.
        /// </summary>
        public bool IsActive => view.gameObject.activeInHierarchy;

        private readonly TravelRequirementsView view;

        /// <summary>
        /// Null when the next chapter is unavailable or has no scene configs, which makes Display
        /// show the coming-soon panel.
        /// </summary>
        private SceneConfig firstSceneInNextChapter;

        private bool isChapterFinished;
        private bool flowersRequirementFullfilled;
        private readonly int DisplayParameter = Animator.StringToHash("display");
        private Future<object> hideFuture;

        /// <summary>
        /// A countdown is shown only when the Days part of the time left is at most this. For
        /// example, 14 days and 23 hours shows a countdown, while 15 days shows the generic text.
        /// </summary>
        private const int MaxDaysTillNextChapter = 14;

        private int nextChapter;

        public TravelRequirementsViewController(TravelRequirementsView view)
        {
            this.view = view;
        }

        public void Init()
        {
            InitTexts();
        }

        public void Dispose()
        {
            view.gameObject.SetActive(false);
            hideFuture.SafeDispose();
            view.ShopButton.onClick.RemoveAllListeners();
            view.TravelNowButton.onClick.RemoveAllListeners();
        }

        public void AddListeners(UnityAction onTravelNow)
        {
            view.ShopButton.onClick.AddListener(OnShopButton);
            view.TravelNowButton.onClick.AddListener(onTravelNow);
        }

        /// <summary>
        /// Clears the derived fields first so values from an earlier chapter never carry over.
        /// Display reads these fields, so this should run before it. For example, latestChapter 3
        /// looks up chapter 4.
        /// </summary>
        public void SetLatestChapter(int latestChapter, bool isChapterFinished)
        {
            flowersRequirementFullfilled = false;
            firstSceneInNextChapter = null;
            this.isChapterFinished = isChapterFinished;
            nextChapter = latestChapter + 1;
            
            if (ChapterConfigService.IsChapterAvailable(nextChapter))
            {
                firstSceneInNextChapter = SceneConfigService.GetConfigs(nextChapter).FirstOrDefault();
                flowersRequirementFullfilled = SceneStateService.HasEnoughFlowersOrStars(firstSceneInNextChapter);

                InitChapterTexts();
            }
        }

        public void Display()
        {
            InitScreens();
            
            view.gameObject.SetActive(true);
            view.ScreenAnimator.SetBool(DisplayParameter, true);
        }

        /// <summary>
        /// Disposes any earlier hide first, so two hide chains don't both deactivate the object.
        /// </summary>
        public void Hide()
        {
            hideFuture.SafeDispose();
            hideFuture = Alsanor.Coroutines.Coroutines.Empty()
                .ContinueWith(() =>
                {
                    view.ScreenAnimator.SetBool(DisplayParameter, false);
                })
                .ContinueWith(() => { return view.ScreenAnimator.WaitForStateBecomeActive("travel_screen_hidden");})
                .ContinueWith(() => { view.gameObject.SetActive(false);})
                .StartAndCatch();
        }

        private void InitTexts()
        {
            view.TitleText.text = LocalisationService.GetText("popup.scene_browser.travel_title");
            view.ReachLevelCompleteText.text = LocalisationService.GetText("popup.scene_browser.travel_level_complete");
            view.FinishChapterText.text = LocalisationService.GetText("popup.scene_browser.finish_previous_chapter");
            view.FinishChapterCompleteText.text = LocalisationService.GetText("popup.scene_browser.completed_previous_chapter");
            view.TravelNowButtonText.text = LocalisationService.GetText("popup.scene_browser.travel_now_button");
            // The locked and active travel buttons share one label; only which button is visible
            // changes.
            view.TravelNowButtonLockedText.text = LocalisationService.GetText("popup.scene_browser.travel_now_button");
            view.ShopButtonText.text = LocalisationService.GetText("popup.scene_browser.shop_open_button");
        }

        private void InitChapterTexts()
        {
            // The label and number come from the global scene number of the next chapter's first
            // scene.
            var levelNumber = firstSceneInNextChapter.GetGlobalSceneNumber().ToString();
            view.LevelNumberText.text = levelNumber;
            view.ReachLevelText.text = LocalisationService.GetText("popup.scene_browser.travel_level", "level", levelNumber);
        }
        
        private void InitScreens()
        {
            var isNextSceneAvailable = !(firstSceneInNextChapter == null);
            
            view.ComingSoonContainer.SetActive(!isNextSceneAvailable);
            view.TravelRequirementsContainer.SetActive(isNextSceneAvailable);

            if (isNextSceneAvailable)
            {
                InitTravelRequirementsScreen();
            }
            else
            {
                var timeLeftResult = ChapterConfigService.GetTimeLeftTillRelease(nextChapter);
                // The HasValue check covers chapters with no release time. For example, 3 days
                // left shows a countdown, while 20 days shows the plain coming-soon text.
                var showTimeLeft = timeLeftResult.HasValue && timeLeftResult.Value.Days <= MaxDaysTillNextChapter;

                if (showTimeLeft)
                {
                    var timeLeft = LocalisationService.GetShortLocalizedTimeSpan(timeLeftResult.Value);
                    view.ComingSoonText.text = LocalisationService.GetText(
                        "popup.scene_browser.travel_new_chapter_time_left", "time_left", timeLeft);
                }
                else
                {
                    view.ComingSoonText.text =
                        LocalisationService.GetText("popup.scene_browser.travel_coming_soon");
                }
            }
        }

        private void InitTravelRequirementsScreen()
        {
            // Travel needs the chapter finished and the flower or star requirement met. Each
            // requirement row shows its pending or completed text on its own, and the shop button
            // appears only while the flower or star requirement is unmet.
            var readyToTravel = isChapterFinished && flowersRequirementFullfilled;

            view.TravelNowButton.gameObject.SetActive(readyToTravel);
            view.TravelNowButtonLocked.SetActive(!readyToTravel);

            view.ReachLevelText.gameObject.SetActive(!flowersRequirementFullfilled);
            view.ShopButton.gameObject.SetActive(!flowersRequirementFullfilled);
            view.ReachLevelCompleteText.gameObject.SetActive(flowersRequirementFullfilled);

            view.FinishChapterText.gameObject.SetActive(!isChapterFinished);
            view.FinishChapterCompleteText.gameObject.SetActive(isChapterFinished);

            if (!flowersRequirementFullfilled)
            {
                view.ShopButton.gameObject.AddButtonHighlight();
            }

            if (readyToTravel)
            {
                view.TravelNowButton.gameObject.AddButtonHighlight();
            }
        }

        private void OnShopButton()
        {
            // The injection factory creates the command so its dependencies are injected.
            InjectionFactory.Create<OpenShopFromSceneBrowserCommand>().Execute();
        }
    }
}
