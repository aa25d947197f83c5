/*
 * Guides the player through a scene card in the scene browser, step by step. Show fades in a dim
 * cover and runs step 0 itself. Each later fullscreen tap then calls UpdateTutorialStep, which
 * moves stepNumber forward and lifts one clue or the star bar above the cover with its speech
 * bubble. WaitForCompletion holds the Show chain until stepNumber passes the number of panels.
 * FinishTutorial then removes the star canvases and fades the cover out, and the chain finally
 * cleans up and highlights the card's button.
 */
using System.Collections;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.SceneBrowser;
using Alsanor.Adv5.Services;
using static Alsanor.Coroutines.Coroutines;

using DG.Tweening;

namespace Alsanor.Adv5.Tutorial
{
    public class FunnelSceneBrowserController : SceneController<FunnelSceneBrowserController, FunnelSceneBrowserRoot>
    {
        [Inject]
        public ClueImageService ClueImageService { private get; set; }

        /// <summary>
        /// Used for both the cover fade-in and fade-out.
        /// </summary>
        const float FadeDuration = 0.5f;

        /// <summary>
        /// Alpha the background cover fades to while the tutorial is running.
        /// </summary>
        const float CoverTransparency = 0.15686274509803921568627450980392f;

        /// <summary>
        /// -1 means the tutorial is not running; Show sets it to 0 and resets it to -1 at the end.
        /// </summary>
        int stepNumber = -1;

        /// <summary>
        /// True from the start of a step until its speech bubble is shown; taps in between are
        /// ignored.
        /// </summary>
        bool inputBlocked;

        /// <summary>
        /// Card whose clues and stars get lifted above the cover; set by Show.
        /// </summary>
        HOSceneCardController cardController;

        SceneConfig sceneConfig;

        public IEnumerator Show(HOSceneCardController cardController, SceneConfig sceneConfig)
        {
            this.sceneConfig = sceneConfig;
            this.cardController = cardController;
 
            SetLocalisationTexts();

            stepNumber = 0;
            // The cover starts fully transparent so the fade that follows runs from 0 to
            // CoverTransparency.
            SceneRoot.BGImage.Alpha(0);

            return Empty()
            .ContinueWith(() =>
            {
                SceneRoot.gameObject.SetActive(true);
            })
            .ContinueWith(() => SceneRoot.BGImage.DOFade(CoverTransparency, FadeDuration).WaitForCompletion())
            .ContinueWith(() => AwaitConstants.WaitQuaterSecond)
            .ContinueWith(() =>
            {
                // Runs step 0 with no tap needed; later steps come from the fullscreen click
                // listener.
                UpdateTutorialStep();
            })
            .ContinueWith(WaitForCompletion)
            .ContinueWith(FinishTutorial)
            .ContinueWith(() =>
            {
                // Drops the tap handler that StepOne added, so taps after the tutorial no longer
                // advance it.
                RemoveListener();
            })
            .ContinueWith(() =>
            {
                SceneRoot.gameObject.SetActive(false);
            })
            .ContinueWith(() =>
            {
                cardController.HighlightButton(true);
            })
            .ContinueWith(() => stepNumber = -1);
        }

        /// <summary>
        /// Expects at least three panels in Speechbubbles, in step order.
        /// </summary>
        void SetLocalisationTexts()
        {
            SceneRoot.Speechbubbles[0].label.text = LocalisationService.GetText("tutorial.funnel_scenebrowser1");
            SceneRoot.Speechbubbles[1].label.text = LocalisationService.GetText("tutorial.funnel_scenebrowser2");
            SceneRoot.Speechbubbles[2].label.text = LocalisationService.GetText("tutorial.funnel_scenebrowser3");
        }

        void ShowSpeechbubble(int index)
        {
            SceneRoot.Speechbubbles[index].gameObject.SetActive(true);

            // From() plays a tween from half size up to the bubble's current scale.
            SceneRoot.Speechbubbles[index].speechbubble
                .DOScale(Vector3.one * 0.5f, 0.3f).From();

            SceneRoot.Speechbubbles[index].label.DOScale(0.5f, 0.3f).From();

            // Clearing the block here lets the next tap move to the next step.
            inputBlocked = false;
        }

        YieldInstruction FinishTutorial()
        {
            // Removes the Canvas components that StepThree added to the first three star views,
            // which returns them to normal sorting.
            for (var i = 0; i < 3; ++i)
            {
                var starView = cardController.StarBarView.StarViews[i];
                var canvas = starView.gameObject.GetComponent<Canvas>();
                Object.Destroy(canvas);
            }

            return SceneRoot.BGImage.DOFade(0, FadeDuration).WaitForCompletion();
        }

        void UpdateTutorialStep()
        {
            // Ignores taps that come while a step is still being set up, such as during StepOne's
            // clue animation.
            if (inputBlocked)
            {
                return;
            }

            // Hides every panel first, so the last tap, with no step left, leaves all panels
            // hidden.
            SceneRoot.Speechbubbles.ForEach(g => g.gameObject.SetActive(false));

            // Once stepNumber reaches Count, no step runs but the counter still goes up, which is
            // what ends WaitForCompletion.
            if (stepNumber < SceneRoot.Speechbubbles.Count)
            {
                inputBlocked = true;

                switch (stepNumber)
                {
                    case 0:
                        StepOne();
                        break;
                    case 1:
                        StepTwo();
                        break;
                    case 2:
                        StepThree();
                        break;
                }
            }

            stepNumber += 1;
        }

        void StepOne()
        {
            var clueController = cardController.ClueControllers[0];
            // Lifts the first clue one layer above the tutorial canvas so it shows over the dim
            // cover.
            clueController.OverrideSorting(SceneRoot.Canvas.sortingOrder + 1);

            var clueSequence = DOTween.Sequence();
            clueController.AnimateFound(clueSequence, false);

            // Shows the clue's real image in place of its current sprite, looked up by scene
            // number and prefixed clue id.
            var clueSprite = ClueImageService.GetClue(sceneConfig.GetSceneNumber(), SceneConstants.CluePrefix + sceneConfig.ClueIds[0]);
            clueController.ReplaceSprite(clueSprite);

            // Fire-and-forget: the bubble and the tap listener appear only after the found
            // animation ends, so no tap can advance step 0 early.
            Empty()
.ContinueWith(() => clueSequence.Await())
            .ContinueWith(() =>
            {
                ShowSpeechbubble(0);
            }).ContinueWith(() =>
            {
                AddListeners();
            })
            .StartAndCatch();
        }

        void StepTwo()
        {
            var clueController = cardController.ClueControllers[0];
            // Puts the first clue back under the cover before the second one is lifted.
            clueController.ResetSortingOrder();

            clueController = cardController.ClueControllers[1];
            // Sorted at +2, which keeps it above anything left at +1.
            clueController.OverrideSorting(SceneRoot.Canvas.sortingOrder + 2);
            ShowSpeechbubble(1);
        }

        void StepThree()
        {
            var clueController = cardController.ClueControllers[1];
            clueController.ResetSortingOrder();

            for (var i = 0; i < 3; ++i)
            {
                var starView = cardController.StarBarView.StarViews[i];
                // Gives each star its own canvas at +3 so the star bar shows above the cover;
                // FinishTutorial destroys these canvases.
                var canvas = starView.gameObject.AddComponent<Canvas>();
                canvas.overrideSorting = true;
                canvas.sortingOrder = SceneRoot.Canvas.sortingOrder + 3;
            }
            ShowSpeechbubble(2);
        }

        void AddListeners()
        {
            // The event argument is ignored; every tap just tries to advance one step.
            SceneRoot.FullscreenClickListener.onClick.AddListener((e) =>
            {
                UpdateTutorialStep();
            });
        }

        void RemoveListener()
        {
            // Clears every listener on the shared fullscreen listener, not only the one added
            // here.
            SceneRoot.FullscreenClickListener.onClick.RemoveAllListeners();
        }

        IEnumerator WaitForCompletion()
        {
            // Yields once per frame until the last tap pushes stepNumber past Count.
            while (stepNumber <= SceneRoot.Speechbubbles.Count)
            {
                yield return false;
            }
        }
    }
}
