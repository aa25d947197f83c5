/*
 * Guides the player to the first three hidden objects of a scene with tap gestures. Execute loads
 * the gestures scene additively, keeps its controller in a field, and initialises it. It then runs
 * WaitAndHintItem for items one, two and three in order. Each step waits for a delay or until
 * enough items are found, shows a tap on one active item if still needed, waits until that many
 * items are found, and then hides all gestures.
 */
using System.Collections;
using System.Linq;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
    public class HintFirstItemsCommand : ICommandAsync
    {
        #region Constants

        /// <summary>
        /// Seconds before the first hint; DelayForItem turns this into 500 ms.
        /// </summary>
        private const float InitialDelay = 0.5f;
        /// <summary>
        /// Seconds before the second and third hints, which becomes 15000 ms once converted.
        /// </summary>
        private const float FurtherDelay = 15f;

        #endregion

        #region Private members

        /// <summary>
        /// Set by the second step of Execute. Init, HintItem and the hiding step all read it, so
        /// they work only after the load has completed.
        /// </summary>
        private FunnelSceneGesturesController gesturesController;

        #endregion

        #region ICommand Members

        /// <summary>
        /// Init gets a sorting order one below the hidden object UI canvas; for example, a canvas
        /// at 10 gives 9.
        /// </summary>
        public IEnumerator Execute()
        {
            // load the gestures controller
            return SceneLoader.Load<FunnelSceneGesturesController>(typeof(FunnelSceneGesturesRoot), LoadSceneMode.Additive, true)
                // store and init the controller
                .ContinueWith(controller => gesturesController = controller)
                .ContinueWith(() => gesturesController.Init(HiddenObjectSceneController.SceneRoot.Camera, HiddenObjectUIController.SceneRoot.Canvas.sortingOrder - 1))
                // first item
                .ContinueWith(() => WaitAndHintItem(1, InitialDelay))
                // second item
                .ContinueWith(() => WaitAndHintItem(2, FurtherDelay))
                // third item
                .ContinueWith(() => WaitAndHintItem(3, FurtherDelay));
        }

        #endregion

        #region Private methods

        #region Injects

        [Inject]
        public HiddenObjectSceneController HiddenObjectSceneController { private get; set; }

        [Inject]
        public HiddenObjectUIController HiddenObjectUIController { private get; set; }

        [Inject]
        public SceneLoader SceneLoader { private get; set; }

        [Inject]
        public HiddenObjectSession HiddenObjectSession { private get; set; }

        [Inject]
        public SceneScoring SceneScoring { private get; set; }

        #endregion

        #region Coroutine handling

        /// <summary>
        /// Item numbers are cumulative counts: for itemNumber 2, the step ends once two items in
        /// total have been found, whichever they are.
        /// </summary>
        private IEnumerator WaitAndHintItem(int itemNumber, float delay)
        {
            return DelayForItem(itemNumber, delay)
                .ContinueWith(() => HintItem(itemNumber))
                .ContinueWith(() => WaitForItemPicked(itemNumber))
                .ContinueWith(() => gesturesController.HideAll(true));
        }

        private IEnumerator DelayForItem(int itemNumber, float delay)
        {
            var startTimeInMilliseconds = SceneScoring.GetTimeInMilliseconds();
            // Time comes from the scene scoring clock, not frame time; for example, a delay of 15
            // seconds becomes 15000 ms.
            var delayInMilliseconds = (int)(delay * 1000f);
            // The wait ends on whichever happens first: the delay elapses, or ItemsFound reaches
            // itemNumber. If the player has already found that many items, it ends without
            // yielding.
            while (SceneScoring.GetTimeInMilliseconds() - startTimeInMilliseconds < delayInMilliseconds
                   && HiddenObjectSession.ItemsFound < itemNumber)
            {
                yield return null;
            }
        }

        private void HintItem(int itemNumber)
        {
            // Skips the hint when the player found the item during the delay.
            if (HiddenObjectSession.ItemsFound >= itemNumber)
                return;

            // first try to hint the items that is a clue
            // after that hint the items which was touched the least amount of times
            var itemNameViewControllers = HiddenObjectUIController.GetItmeNameViewControllers();

            // Among the active items, clue items come first; the first one in controller order is
            // hinted.
            var itemNameViewController = itemNameViewControllers
                .Where(controller => HiddenObjectSession.ActiveItems.Contains(controller.Item))
                .FirstOrDefault(controller => controller.Item != null && controller.Item.IsClue());

            if (itemNameViewController == null)
            {
                // Otherwise the active item with the highest UntouchedCounter is chosen; for
                // example, with counters 3, 7 and 1, the item with 7 is hinted.
                itemNameViewController = itemNameViewControllers
                    .Where(controller => HiddenObjectSession.ActiveItems.Contains(controller.Item))
                    .OrderByDescending(controller => controller.UntouchedCounter)
                    .FirstOrDefault();
            }

            // When no listed controller holds an active item, no tap is shown, but the step still
            // waits for the pick.
            if (itemNameViewController != null)
            {
                // The tap is placed on the item's origin transform in the scene, with false as the
                // second argument.
                gesturesController.ShowTap(itemNameViewController.Item.Origin.transform, false);
            }
        }

        private IEnumerator WaitForItemPicked(int itemNumber)
        {
            // Polls once per frame with no time limit, so the sequence stays here until the count
            // is reached.
            while (HiddenObjectSession.ItemsFound < itemNumber)
            {
                yield return null;
            }
        }

        #endregion

        #endregion
    }
}
