/*
 * Manages the scaffolding overlay shown while an island item is built or upgraded. InitInitial or
 * InitUpgrade must run first: they store the item, its view controller and the construction view,
 * set sorting, hide the confetti and can start a scheduled readiness check. That check sets the
 * display trigger once the item reports it is ready, then stops itself. RemoveConstruction later
 * plays the finish animation and, step by step, reveals the item, hides the scaffolding, plays
 * confetti and destroys the construction view.
 */
using System;
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class IsoItemConstructionViewController : IDisposable
    {
        private IsoItemState isoItem;
        private IsoItemViewController viewController;
        private IsoItemConstructionView view;
        /// <summary>
        /// Handle of the scheduled readiness check. It stays null when Init ran with startTimer
        /// false. OnSchedule disposes it once the display trigger fires; otherwise Dispose does.
        /// </summary>
        private IDisposable scheduleAction;
        /// <summary>
        /// Values match the animation events awaited in RemoveConstruction: BowOpened is 0 and
        /// Finished is 1. Default (-1) is the waiter's starting state.
        /// </summary>
        private enum AnimationState
        {
            Default = -1,
            BowOpened,
            Finished
        }

        [Inject]
        public IScheduler Scheduler { get; set; }

        /// <summary>
        /// Hashed once, so the SetTrigger calls do not hash the name each time.
        /// </summary>
        private static readonly int DisplayTrigger = Animator.StringToHash("display");
        private static readonly int FinishTrigger = Animator.StringToHash("finish");

        public void InitInitial(IsoItemState isoItem, IsoItemViewController viewController, IsoItemConstructionView view, bool startTimer)
        {
            Init(isoItem, viewController, view, startTimer);

            // Landmarks keep their item sprite visible under the scaffolding. Every other category
            // stays hidden until DisplayItem runs during RemoveConstruction.
            if (isoItem.Config.Category != IsoItemCategory.Landmark)
                viewController.SetItemVisible(false);
        }

        public void InitUpgrade(IsoItemState isoItem, IsoItemViewController viewController, IsoItemConstructionView view, bool startTimer)
        {
            Init(isoItem, viewController, view, startTimer);
            // Item renderers are switched on explicitly, so the item shows beneath the upgrade
            // scaffolding even if an earlier call hid it.
            viewController.SetItemVisible(true);
        }

        public void Dispose()
        {
            scheduleAction.SafeDispose();
        }

        public IEnumerator RemoveConstruction()
        {
            // The waiter is created before the finish trigger is set, so it already exists when
            // the animation starts sending its events.
            var waitForAnimation = new WaitForAnimationState<AnimationState>(view.AnimationEventDispatcher, AnimationState.Default);

            view.Animator.SetTrigger(FinishTrigger);

            // Returns a lazy chain for the caller to run as a coroutine, and each step starts only
            // after the previous one completes. The item appears when the bow opens. The view is
            // destroyed only after the Finished event and after the waiter is disposed.
            return waitForAnimation.Await(AnimationState.BowOpened)
                                   .ContinueWith(() => DisplayItem())
                                   .ContinueWith(() => HideConstruction())
                                   .ContinueWith(() => PlayConfettiParticles())
                                   .ContinueWith(() => waitForAnimation.Await(AnimationState.Finished))
                                   .ContinueWith(() => waitForAnimation.Dispose())
                                   .ContinueWith(() => view.DestroyOwner());
        }

        private void SetConstructionParticleSorting(int sortingOrder)
        {
            // The true argument includes inactive children, which matters because the confetti
            // object stays inactive until PlayConfettiParticles.
            var particleRenderers = view.ConstructionConfetti.GetComponentsInChildren<ParticleSystemRenderer>(true);
            foreach (var particleRenderer in particleRenderers)
            {
                particleRenderer.sortingOrder = sortingOrder;
            }
        }

        private void PlayConfettiParticles()
        {
           view.ConstructionConfetti.gameObject.SetActive(true);
        }

        public void SetSortingOrder(int sortingOrder)
        {
            // BackSprite may be absent on a construction view, so it is checked. The other
            // renderers are used without a check.
            if (view.BackSprite != null)
            {
                view.BackSprite.sortingOrder = sortingOrder + IsoItemSortingOrder.ConstructionBack;
            }

            // Worked example with base 100: back 99, glow 101, front 103, bow 105, bow animation
            // 106, particles 107. This keeps the bow and confetti above the scaffolding.
            view.FrontSprite.sortingOrder = sortingOrder + IsoItemSortingOrder.ConstructionFront;
            view.GlowSprite.sortingOrder = sortingOrder + IsoItemSortingOrder.SelectionGlow;

            view.BowSprite.sortingOrder = sortingOrder + IsoItemSortingOrder.ConstructionBow;
            view.BowSeqSprite.sortingOrder = sortingOrder + IsoItemSortingOrder.ConstructionBowAnimation;

            SetConstructionParticleSorting(sortingOrder + IsoItemSortingOrder.ConstructionParticles);
        }

        public void SetBowHighlight()
        {
            SpriteEffectFactory.AddButtonHighlight(view.BowSeqSprite.gameObject);
        }

        public void RemoveBowHighlight()
        {
            SpriteEffectFactory.RemoveButtonHighlight(view.BowSeqSprite.gameObject);
        }

        private void Init(IsoItemState isoItem, IsoItemViewController viewController, IsoItemConstructionView view, bool startTimer)
        {
            this.isoItem = isoItem;
            this.viewController = viewController;
            this.view = view;

            // Confetti starts hidden, so it appears only when RemoveConstruction activates it.
            view.ConstructionConfetti.gameObject.SetActive(false);

            SetSortingOrder(Grid.SortingOrder(isoItem));

            if (startTimer)
            {
                // The immediate OnSchedule call handles an item that is already ready, without
                // waiting for the first scheduled callback.
                StartTimer();
                OnSchedule();
            }
        }

        private void StartTimer()
        {
            // The key combines id and origin. For example, id well at (3,4) gives construction:
            // well at: 3,4, so items with the same id on different cells get distinct keys.
            var key = string.Format("construction: {0} at: {1},{2}", isoItem.Id, isoItem.Origin.X, isoItem.Origin.Y);
            scheduleAction = Scheduler.ScheduleSecond(key, OnSchedule);
        }

        private void DisplayItem()
        {
            viewController.SetItemVisible(true);
        }

        /// <summary>
        /// Only the back and front scaffolding renderers are disabled. Bow, glow and confetti keep
        /// running so the finish animation can complete.
        /// </summary>
        private void HideConstruction()
        {
            if (view.BackSprite != null)
            {
                view.BackSprite.enabled = false;
            }

            view.FrontSprite.enabled = false;
        }

        private void OnSchedule()
        {
            if (isoItem.IsUpgradeReadyToBeFinished(Scheduler.UtcNow))
            {
                view.Animator.SetTrigger(DisplayTrigger);
                // Disposing stops further scheduled checks, so the display trigger is set at most
                // once per timer.
                scheduleAction.Dispose();
            }
        }
    }
}
