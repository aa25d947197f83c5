/*
 * Handles taps on pickup scene items. It animates the pickup between the scene camera and the UI
 * canvas camera, then runs CollectPickupCommand once the tween has finished.
 */
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class HandleSceneItem : IHandlePointerClick
    {
        [Inject] public InjectionFactory InjectionFactory { get; set; }
        [Inject] public AdventureSceneController AdventureSceneController { get; set; }
        [Inject] public AdventureUIController AdventureUIController { get; set; }

        public bool DoesRespond(Transform item, int itemsCount)
        {
            var sceneItem = item.GetComponentInParent<SceneItem>();

            return AdventureSceneController.IsValidSceneItem(sceneItem) &&
                   AdventureSceneController.SceneLookup[sceneItem] is PickupComponent;
        }

        public void Respond(Transform item)
        {
            var sceneItem = item.GetComponentInParent<SceneItem>();
            // DoesRespond has already confirmed this entry is a PickupComponent, so the cast does
            // not yield null on the normal path.
            var pickupComponent = AdventureSceneController.SceneLookup[sceneItem] as PickupComponent;
            var collectPickupAnimationData = AdventureSceneController.SceneRoot.CollectPickupAnimationData;
            var targetCamera = AdventureUIController.SceneRoot.Canvas.worldCamera;
            // The UI canvas camera and the scene camera both go to the animation, so it can relate
            // positions in the two views.
            var sceneCamera = AdventureSceneController.SceneRoot.Camera;

            var tween = InjectionFactory.Create<CollectPickupAnimation>(
                pickupComponent, collectPickupAnimationData, targetCamera, sceneCamera
            ).CreateTween();

            // we wait until pickup animation is finished
            Coroutines.Coroutines.ContinueWith(tween.Await(), () =>
            {
                InjectionFactory.Create<CollectPickupCommand>(pickupComponent).Execute();
            }).StartAndCatch();
        }
    }
}
