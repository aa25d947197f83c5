/*
 * Scene root for the captions scene. It exposes the camera and the three caption panel views that
 * the controller wires up, and it declares the dialogue UI as its only sub-scene.
 */
using System;
using Alsanor.Adv5.Core;
using UnityEngine;
using Alsanor.Adv5.Dialogues;

namespace Alsanor.Adv5.Tutorial
{
    public class FunnelCaptionsRoot : SceneRoot<FunnelCaptionsRoot , FunnelCaptionsController>
    {
        public Camera CaptionPanelCamera;
        public CaptionPanelView CaptionPanelShip;
        public CaptionPanelView CaptionPanelPicture;
        public CaptionPanelView CaptionPanelLocket;

        public override Type[] GetSubScenes()
        {
            return new[] {typeof(DialogueUIRoot)};
        }
    }
}
