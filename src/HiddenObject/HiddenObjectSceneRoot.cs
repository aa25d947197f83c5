/*
 * Scene root holding inspector-assigned references that the hidden-object controller reads: the
 * camera and blur effect, the touch receiver, the content parent whose first child holds the
 * background, the item-finding material, and animation data.
 */
using UnityEngine;
using Alsanor.Adv5.Core;

// ReSharper disable all

namespace Alsanor.Adv5.HiddenObject
{
    public class HiddenObjectSceneRoot : SceneRoot<HiddenObjectSceneRoot, HiddenObjectSceneController>
    {
        public Camera                       Camera;
        public BlurCameraSnapshot           BlurEffect;
        public BoxCollider2D                Collider;
        public TouchInteractionReceiver     TouchInteractionReceiver;
        public Transform                    SceneParent;

        [Header("animations")]
        public CollectItemAnimationData     CollectItemAnimationData;
        public SpawnChestAnimationData      SpawnChestAnimationData;

        public Material                     FindItemMaterial;
    }
}
