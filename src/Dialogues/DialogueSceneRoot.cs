/*
 * References the dialogue scene controller reads: character container, camera, sprite background,
 * blurred background object with its raw image, and blur settings.
 */
using Alsanor.Adv5.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Dialogues
{
    public class DialogueSceneRoot : SceneRoot<DialogueSceneRoot, DialogueSceneController>
    {
        public Transform CharacterContainer;
        public Camera Camera;
        public SpriteRenderer Background;
        public GameObject BlurredBackground;
        public RawImage RawImage;
        public BlurCameraSnapshotSettings BlurSettings;
    }
}
