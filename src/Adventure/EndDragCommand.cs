/*
 * Resolves where a dragged pickup was dropped. Execute re-enables gestures, then walks the objects
 * hit at the drop point. The first blocker that requires the pickup consumes it and completes the
 * blocker, which ends the command. A blocker that does not accept the pickup may show a line about
 * it instead. If no blocker takes the pickup, the invalid icon and sound play, the pickup is reset
 * in the slots, and repeated misses can start the hint tutorial.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Adventure
{
    public class EndDragCommand : ICommand
    {
        Vector2 screenPosition;
        PickupComponent pickup;

        [Inject]
        public InjectionFactory InjectionFactory { get; set; }

        [Inject]
        public AdventureSceneController AdventureController { get; set; }

        [Inject]
        public AdventureUIController AdventureUIController { get; set; }

        [Inject]
        public SlotsController SlotsController { get; set; }

        [Inject]
        public AudioService AudioService { private get; set; }

        [Inject]
        public AdventureSession AdventureSession { private get; set; }

        [Inject]
        public AdventureHintController AdventureHintController { private get; set; }

        public EndDragCommand(Vector2 screenPosition, PickupComponent pickup)
        {
            this.screenPosition = screenPosition;
            this.pickup = pickup;
        }

        public void Execute()
        {
            // This runs before any early return, so gestures come back whether or not the drop
            // succeeds.
            AdventureController.SetGestureControllerActive(true);

            var hitTransforms = AdventureController.IdentifyTransformsOfHitObjects(screenPosition);

            foreach (var hit in hitTransforms)
            {
                // GetComponentInParent lets a hit on a child transform resolve to the SceneItem
                // that owns it.
                SceneItem collectable = hit.GetComponentInParent<SceneItem>();
                if (collectable != null && AdventureController.SceneLookup.ContainsKey(collectable))
                {
                    InteractableComponent component = AdventureController.SceneLookup[collectable];
                    if (component is BlockerComponent && HandleBlocker((BlockerComponent)component))
                    {
                        return;
                    }
                }
            }

            AdventureUIController.ShowInvalidDragLocationIcon(screenPosition);
            AudioService.PlaySFX(AudioId.adv_item_position_invalid);
            SlotsController.Reset(pickup);

            // CountMissDrag is evaluated only outside replays and while the hint button is active.
            // At a count of 5 or more, the tutorial coroutine starts and the counter resets.
            if (!AdventureSession.IsReplay && AdventureHintController.HintButtonIsActive && AdventureSession.CountMissDrag() >= 5)
            {
                Alsanor.Coroutines.Coroutines.Start(InjectionFactory.Create<StartAdventureHintTutorial>().Execute());
                AdventureSession.ResetMissDragCount();
            }
        }

        private bool HandleBlocker(BlockerComponent blocker)
        {
            if (blocker.Requires(pickup))
            {
                SlotsController.Consume(pickup);
                InjectionFactory.Create<CompleteInteractableCommand>(blocker).Execute();
                AudioService.PlaySFX(AudioId.adv_item_position_valid);
                return true;
            }
            // For a blocker that does not accept the pickup, a line may be shown, but false is
            // returned so the loop goes on to later hits.
            var line = blocker.GetLineFor(pickup);
            if (line != null)
            {
                InjectionFactory.Create<DisplayLineCommand>(line).Execute();
            }
            return false;
        }
    }
}
