/*
 * Runs the end-of-round chest drawer as coroutines. Init hides every chest slot. OpenDrawer then
 * does one of two things: with no rewards it plays the energy-only animation, and otherwise it
 * builds one ChestViewController per reward, opens the drawer, tweens the chests into place one
 * after another, plays each chest's open animation and closes the drawer. Progress is kept in
 * currentAnimationState, which the drawer animator's indexed events set and WaitForAnimationState
 * polls each frame. InitFinalState skips straight to the settled layout, and Init must run before
 * any other call.
 */
using System;
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.HiddenObject
{
    public class ChestDrawerViewController : IDisposable
    {
        /// <summary>
        /// Values match the indices sent by the drawer animator's events; Default means no event
        /// has arrived since the last wait began.
        /// </summary>
        private enum AnimationState
        {
            Default = -1,
            DrawerOpened = 1,
            DrawerClosed = 2
        }
        
        /// <summary>
        /// Stagger step in seconds, added once per chest: with three chests the delays are 0.17,
        /// 0.34 and 0.51.
        /// </summary>
        private const float ChestTweenDelay = 0.17f;

        private ChestDrawerView view;
        private AnimationState currentAnimationState;

        private readonly int OpenChestDrawerTrigger = UnityEngine.Animator.StringToHash("open");
        private readonly int OpenChestAmount = UnityEngine.Animator.StringToHash("open_amount");
        private readonly int CloseChestDrawerTrigger = UnityEngine.Animator.StringToHash("close");
        private readonly int OpenEnergyOnlyTrigger = UnityEngine.Animator.StringToHash("energy_only");
        private readonly int TapToSkipTrigger = UnityEngine.Animator.StringToHash("tap_to_skip");

        /// <summary>
        /// Replaced by InitChestControllers, so Dispose and Reset act only on the controllers from
        /// the latest build.
        /// </summary>
        private System.Collections.Generic.List<ChestViewController> controllers =
            new System.Collections.Generic.List<ChestViewController>();

        [Inject] public InjectionFactory InjectionFactory { private get; set; }

        public void Init(ChestDrawerView view)
        {
            this.view = view;
            view.Chests.ForEach(c => c.gameObject.SetActive(false));
        }

        public void Dispose()
        {
            foreach (var controller in controllers)
            {
                controller.Dispose();
            }
        }

        public void Reset()
        {
            foreach (var controller in controllers)
            {
                controller.Reset();
            }

            view.Chests.ForEach(c => c.gameObject.SetActive(false));
        }

        /// <summary>
        /// An empty dictionary gives the energy-only animation; otherwise the values, in dictionary
        /// order, map to chest slot indices 0, 1, 2 and so on.
        /// </summary>
        public IEnumerator OpenDrawer(System.Collections.Generic.Dictionary<SceneItem, ChestAndReward> itemsWithChests)
        {
            return itemsWithChests.Count == 0
                ? DisplayEnergyOnly()
                : DisplayChests(new System.Collections.Generic.List<ChestAndReward>(itemsWithChests.Values));
        }

        public void InitFinalState(System.Collections.Generic.Dictionary<SceneItem, ChestAndReward> itemsWithChests)
        {
            // Disposing first tears down the dispatchers of any chests built by an earlier open
            // before new controllers are made.
            Dispose();
            
            InitChestControllers(new System.Collections.Generic.List<ChestAndReward>(itemsWithChests.Values));
            foreach (var controller in controllers)
            {
                controller.InitFinalState();
            }
            
            // The tap_to_skip trigger lets the drawer animator jump to its finished pose to match
            // the chests placed at their end anchors.
            view.Animator.SetTrigger(TapToSkipTrigger);
        }

        /// <summary>
        /// This is not an iterator method, so the trigger is set as soon as it is called; only the
        /// returned wait is deferred.
        /// </summary>
        private IEnumerator DisplayEnergyOnly()
        {
            currentAnimationState = AnimationState.Default;
            view.AnimationEventDispatcher.OnIndexedAction += OnIndexedAction;
            view.Animator.SetTrigger(OpenEnergyOnlyTrigger);

            return WaitForAnimationState(AnimationState.DrawerOpened);
        }

        private IEnumerator DisplayChests(System.Collections.Generic.List<ChestAndReward> chestsAndRewards)
        {
            InitChestControllers(chestsAndRewards);

            return OpenChestDrawer().ContinueWith(() =>
                TweenChests()).ContinueWith(() =>
                PlayOpenAnimations()).ContinueWith(() =>
                CloseDrawer());
        }

        /// <summary>
        /// Precondition: Chests, StartPositions and EndPositions each need at least as many entries
        /// as there are rewards, or indexing throws.
        /// </summary>
        private void InitChestControllers(System.Collections.Generic.List<ChestAndReward> chestsAndRewards)
        {
            controllers = new System.Collections.Generic.List<ChestViewController>();
            for (var index = 0; index < chestsAndRewards.Count; index++)
            {
                var chestView = view.Chests[index];
                var chestAndReward = chestsAndRewards[index];
                var chestStartPosition = view.StartPositions[index];
                var chestEndPostion = view.EndPositions[index];

                var chestController = InjectionFactory.Create<ChestViewController>();
                chestController.Init(chestView, chestAndReward, chestStartPosition, chestEndPostion);
                
                chestView.gameObject.SetActive(true);
                controllers.Add(chestController);
            }
        }

        private IEnumerator OpenChestDrawer()
        {
            currentAnimationState = AnimationState.Default;
            view.AnimationEventDispatcher.OnIndexedAction += OnIndexedAction;
            
            // The chest count is set before the trigger, so the open transition sees how many
            // chests to show.
            view.Animator.SetInteger(OpenChestAmount, controllers.Count);
            view.Animator.SetTrigger(OpenChestDrawerTrigger);
            
            return WaitForAnimationState(AnimationState.DrawerOpened);
        }

        private IEnumerator TweenChests()
        {
            var delay = 0f;
            // delay is captured and grows on each call of the lambda: if the selector runs once
            // per controller in list order, the first chest waits 0.17 s and the second 0.34 s.
            return controllers.StartAllAndAwait(controller => controller.TweenChest(delay += ChestTweenDelay));
        }

        private IEnumerator PlayOpenAnimations()
        {
            return controllers.StartAllAndAwait(controller => controller.OpenChest());
        }

        private void OnIndexedAction(int index)
        {
            // The raw event index is cast straight to the enum; any index other than 1 or 2 leaves
            // a pending wait unfinished.
            currentAnimationState = (AnimationState)index;
        }

        private IEnumerator CloseDrawer()
        {
            view.Animator.SetTrigger(CloseChestDrawerTrigger);
            return WaitForAnimationState(AnimationState.DrawerClosed);
        }

        /// <summary>
        /// Polls once per frame with no timeout, so if the matching animation event never fires the
        /// coroutine never ends.
        /// </summary>
        private IEnumerator WaitForAnimationState(AnimationState state)
        {
            while (currentAnimationState != state)
                yield return null;
        }
    }
}
