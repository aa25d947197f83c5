/*
 * Scene container node that points to a scene GameObject and can be flagged as a tracking
 * checkpoint. It allows unlimited connections, may be a prime node, and leads to command,
 * finish-scene or pickup nodes. It is valid only once Scene is assigned, and CompleteSceneNode
 * reads this Scene's name for its own label.
 */
using System;
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace Alsanor.Adv5.Adventure
{
    [Name("Scene")]
    [Category("Adventure5")]
    [Description("Scenes are containers for interactable objects.")]
    public class SceneNode : AdventureNode
    {
        public GameObject Scene;
        public bool IsTrackingCheckpoint;
        public override int maxInConnections
        {
            get { return -1; }
        }

        public override int maxOutConnections
        {
            get { return -1; }
        }

        public override bool allowAsPrime { get { return true; } }

        protected override List<Type> outConnectionTargetTypes { get { return new List<Type> { typeof(CommandNode), typeof(CompleteSceneNode), typeof(PickupNode) }; } }

        protected override void Validate()
        {
            IsValid = Scene != null;
        }

        protected override string GetValidLabelText()
        {
            // The label is the scene object's name, with a checkpoint marker on a second line when
            // flagged.
            string text = Scene.name;

            if (IsTrackingCheckpoint)
            {
                text += "\r\n<color=#9478c3>checkpoint</color>";
            }

            return text;
        }

        protected override string GetLabelTextColor()
        {
            return "#D84750";
        }
    }
}
