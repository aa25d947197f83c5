// The adventure scene's world: camera, blur snapshot, touch area and the parent the adventure is put under.
using Alsanor.Adv5.Core;
using UnityEngine;

namespace Alsanor.Adv5.Adventure
{
    public class AdventureSceneRoot : SceneRoot<AdventureSceneRoot, AdventureSceneController>
    {
        public Camera Camera;
        public BlurCameraSnapshot BlurEffect;
        public BoxCollider2D Collider;
        public TouchInteractionReceiver TouchInteractionReceiver;
        public Transform SceneParent;
        public CollectPickupAnimationData CollectPickupAnimationData = new CollectPickupAnimationData();
    }
}
