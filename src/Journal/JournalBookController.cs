/*
 * Drives the journal book's Animator through opening, closing and page flips. A flip returns a
 * coroutine that awaits the Loading state reported by the animation event dispatcher.
 */
using System.Collections;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Journal
{
    public class JournalBookController
    {
        /// <summary>
        /// Trigger names are hashed once per instance, so each SetTrigger call uses the int id.
        /// </summary>
        readonly int Display = UnityEngine.Animator.StringToHash("Display");
        readonly int Hide = UnityEngine.Animator.StringToHash("Hide");
        readonly int FlipAnimTrigger = UnityEngine.Animator.StringToHash("Flip");
        readonly int FlipBackAnimTrigger = UnityEngine.Animator.StringToHash("FlipBack");

        private readonly JournalBookView view;
        private WaitForAnimationState<FlipAnimState> waitForAnimState;

        public JournalBookController(JournalBookView view)
        {
            this.view = view;
        }

        [Inject]
        public Services.AudioService AudioService { private get; set; }

        public IEnumerator PlayFlipAndAwaitLoad(int direction)
        {
            PlayFlip(direction);
            // Created after the trigger fires, starting from Idle; the returned coroutine awaits
            // the Loading state.
            waitForAnimState = new WaitForAnimationState<FlipAnimState>(view.AnimationEventDispatcher, FlipAnimState.Idle);
            return waitForAnimState.Await(FlipAnimState.Loading);
        }

        public void OpenBook()
        {
            view.Animator.SetTrigger(Display);
        }

        public IEnumerator CloseBook()
        {
            view.Animator.SetTrigger(Hide);
            // Ends once the "journal_hidden" state is active on layer 0.
            return view.Animator.WaitForStateBecomeActive("journal_hidden", 0);
        }

        void PlayFlip(int direction)
        {
            AudioService.PlaySFX(AudioId.photobook_turn_page_left);
            view.Animator.ResetAllTriggers();
            // A direction of 0 or below plays FlipBack, so -1 turns back and 1 turns forward.
            // Pending triggers are cleared first, so only this flip is queued, and both directions
            // play the same sound.
            view.Animator.SetTrigger(direction <= 0 ? FlipBackAnimTrigger : FlipAnimTrigger);
        }

        private enum FlipAnimState
        {
            Idle,
            Loading,
        }
    }
}
