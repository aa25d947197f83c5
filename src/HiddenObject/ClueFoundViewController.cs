/*
 * Shows the clue-found banner. It fills in the localised clue name and clue image, waits for the
 * Shown animation event and then for a tap, and records the first-clue funnel step. It then
 * triggers hide, waits for Complete and hides the panel. Animation progress comes from a
 * WaitForAnimationState on the view's dispatcher, which replaces the base class's single-event
 * wait.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.HiddenObject
{
    public class ClueFoundViewController : SceneCompleteSubController
    {
        private const string HideTrigger = "hide";
        private WaitForAnimationState<AnimationState> waitForAnimationState;
        private ClueFoundView view;
        
        private bool hasTapped;
        [Inject] public ClueImageService ClueImageService { get; set; }
        
        [Inject] public ITrackingService TrackingService { private get; set; }

        public void Init(ClueFoundView view)
        {
            this.view = view;
            Init(view.gameObject, view.AnimationEventDispatcher);
            view.TitleText.text = LocalisationService.GetText("ho.endround.clue_found");
            waitForAnimationState =
                new WaitForAnimationState<AnimationState>(view.AnimationEventDispatcher, AnimationState.Init);
        }

        public override IEnumerator PlayAnimation(int sceneNumber, string clueName)
        {
            view.ClueText.text = LocalisationService.GetHOItemName(clueName);
            view.ClueImage.sprite = ClueImageService.GetClue(sceneNumber, clueName);
            
            view.gameObject.SetActive(true);
            // Both are reset before each showing, so a tap or state left over from an earlier
            // showing cannot skip ahead.
            hasTapped = false;
            waitForAnimationState.Reset();

            return 
                waitForAnimationState.Await(AnimationState.Shown).ContinueWith(() =>
                WaitForTap()).ContinueWith(() =>
                {
                    TrackingService.TrackFunnel(FunnelTrackingStep.FirstClue, false);
                    
                }).ContinueWith(() => 
                {
                    view.Animator.SetTrigger(HideTrigger);
                }).ContinueWith(() => 
                    waitForAnimationState.Await(AnimationState.Complete).ContinueWith(() =>
                        HidePanel()));
        }

        /// <summary>
        /// Back-button presses and scene touch-blocker taps arrive here; they count only once the
        /// Shown state has been reached.
        /// </summary>
        public override void Click()
        {
            if (waitForAnimationState.HasState(AnimationState.Shown))
                hasTapped = true;
        }

        private IEnumerator WaitForTap()
        {
            // Taps on the panel's own blocker also end the wait.
            view.TouchBlocker.onClick.AddListener(OnTap);

            while (!hasTapped)
                yield return null;

            // This removes every listener on this blocker, not only OnTap.
            view.TouchBlocker.onClick.RemoveAllListeners();
        }
        
        private void OnTap(UnityEngine.EventSystems.PointerEventData pointer)
        {
            hasTapped = true;
        }
        
        private enum AnimationState
        {
            Init = 0,
            Shown = 1,
            Complete = 2
        }
    }
}
