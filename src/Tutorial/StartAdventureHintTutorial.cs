/*
 * Supplies the adventure-specific pieces of the tap-gesture hint tutorial: the adventure scene
 * camera for locating items, the hint button as the target, and a sorting order one above the
 * adventure UI canvas so the gesture draws over that canvas.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Adventure;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using Alsanor.Utils;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Tutorial
{
    public class StartAdventureHintTutorial : ShowTapGestureOnHintCommand
    {
        [Inject]
        public AdventureSceneController AdventureSceneController { private get; set; }
        
        [Inject]
        public AdventureUIController AdventureUIController { private get; set; }
        
        protected override Camera GetItemCamera()
        {
            return AdventureSceneController.SceneRoot.Camera;
        }
        
        protected override int GetSortingOrder()
        {
            return AdventureUIController.SceneRoot.Canvas.sortingOrder + 1;
        }
        
        protected override Transform GetHintTransform()
        {
            return AdventureUIController.SceneRoot.HintButtonView.HintButton.transform;
        }
    }
}
