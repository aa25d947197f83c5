/*
 * Runs a three-step tutorial in the adventure scene: a tap hint on the flower pot, a tap hint on
 * the key, then a drag hint from the key's slot to the drawer. Execute collects the three hinted
 * objects, subscribes to their OnComplete events and loads the gestures scene additively, then
 * runs each step as wait in session time, show gesture, wait until the step counter moves on, hide
 * gestures. Only SetItemToHint advances the counter, once up front and again on each completion
 * event; subscriptions are removed at the end.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Adventure;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using Alsanor.Utils;
using Alsanor.Adv5.Services;
using Debug = UnityEngine.Debug;

namespace Alsanor.Adv5.Tutorial
{
    public class StartAdventureTutorialCommand : ICommandAsync
    {
        private const string FlowerPot = "flower_pot";
        private const string Key = "key";
        private const string Drawer = "drawer";
        
        /// <summary>
        /// Keyed by scene object name; all three names must be present, since SetItemToHint indexes
        /// them directly and a missing key throws.
        /// </summary>
        private Dictionary<string, InteractableComponent> hintObjects;
        
        private Transform currentObjectToHint;
        /// <summary>
        /// 1 while the flower pot is hinted, 2 for the key, 3 for the drawer and 4 once all three
        /// are done.
        /// </summary>
        private int currentStep;
        private FunnelSceneGesturesController gesturesController;
        
        [Inject]
        public SceneLoader SceneLoader { private get; set; }
        
        [Inject]
        public AdventureSceneController AdventureSceneController { private get; set; }
        
        [Inject]
        public AdventureUIController AdventureUIController { private get; set; }
        
        [Inject]
        public AdventureSession AdventureSession { private get; set; }
        
        public IEnumerator Execute()
        {
            GetHintObjects();
            SetItemToHint();
            
            return SceneLoader.Load<FunnelSceneGesturesController>(typeof(FunnelSceneGesturesRoot), LoadSceneMode.Additive)
                .ContinueWith(controller => gesturesController = controller)
                .ContinueWith(() => gesturesController.Init(AdventureSceneController.SceneRoot.Camera, AdventureUIController.SceneRoot.Canvas.sortingOrder + 1))
                .ContinueWith(() => WaitAndHintObject(1, AdventureTutorialConstants.Step1Delay))
                .ContinueWith(() => WaitAndHintObject(2, AdventureTutorialConstants.Step2Delay))
                .ContinueWith(() => WaitAndHintObject(3, AdventureTutorialConstants.Step3Delay, true))
                .ContinueWith(() => Cleanup());
        }
        
        private void GetHintObjects()
        {
            hintObjects = AdventureSceneController
                .SceneLookup
                .Where(kv => kv.Value.HasHint == true)
                .Where(kv => kv.Key.name == FlowerPot || kv.Key.name == Key || kv.Key.name == Drawer)
                .ToDictionary(kv => kv.Key.name, kv => kv.Value);
            
            hintObjects.ForEach(kv => kv.Value.OnComplete += HandleItemComplete);
        }
        
        private void HandleItemComplete(AdventureComponent item)
        {
            // Any of the three objects completing advances the step, not only the one currently
            // hinted; unsubscribing here keeps a second completion of the same object from
            // advancing it again.
            item.OnComplete -= HandleItemComplete;
            SetItemToHint();
        }
        
        private void SetItemToHint()
        {
            if (currentStep == 0)
            {
                currentObjectToHint = hintObjects[FlowerPot].Item.Origin.transform;
            }
            else if (currentStep == 1)
            {
                currentObjectToHint = hintObjects[Key].Item.Origin.transform;
            }
            else if (currentStep == 2)
            {
                currentObjectToHint = hintObjects[Drawer].Item.Origin.transform;
            }

            // Also runs when currentStep is already 3, taking it to 4 with no new target, which
            // ends the final wait.
            currentStep++;
        }
        
        private IEnumerator WaitAndHintObject(int step, double delay, bool dragObject = false)
        {
            return DelayForStep(delay)
                .ContinueWith(() => { if (dragObject) { HintDragObject(); } else { HintTapObject(); }})
                .ContinueWith(() => WaitForObjectClicked(step))
                .ContinueWith(() => gesturesController.HideAll(true));
        }
        
        private IEnumerator DelayForStep(double delay)
        {
            // The delay between steps should be calculated in game time not real time
            var startDuration = AdventureSession.Duration();
            // With a session duration of 10 at the start and a delay of 1.5, the loop yields every
            // frame until Duration reaches 11.5.
            while (AdventureSession.Duration() < startDuration + delay)
            {
                yield return null;
            }
        }
        
        private void HintTapObject()
        {
            gesturesController.ShowTap(currentObjectToHint, false);
        }
        
        private void HintDragObject()
        {
            // The cast requires the key entry to be a PickupComponent; at step 3
            // currentObjectToHint is the drawer, so the drag runs from the key's slot to the
            // drawer's position converted into gesture canvas space.
            var key = (PickupComponent)hintObjects[Key];
            var keyWorldPos = gesturesController.SceneRoot.Canvas.WorldToCanvasWorldSpace(currentObjectToHint.position, AdventureSceneController.SceneRoot.Camera);
            gesturesController.ShowDrag(AdventureUIController.SlotsController.GetSlotPosition(key), keyWorldPos);
        }
        
        private IEnumerator WaitForObjectClicked(int step)
        {
            while (currentStep == step)
            {
                yield return null;
            }
        }
        
        private void Cleanup()
        {
            // Also removes handlers already removed by HandleItemComplete; removing a handler that
            // is not attached has no effect.
            hintObjects.ForEach(kv => kv.Value.OnComplete -= HandleItemComplete);
        }
    }
    
    public class AdventureTutorialConstants
    {
        public const string AdventureTutorialSceneId = "001-06";
        public const double Step1Delay = 1.5f;
        public const double Step2Delay = 1.0f;
        public const double Step3Delay = 1.0f;
        public const int MaxMissDrags = 5;
    }
    
}
