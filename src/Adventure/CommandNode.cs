/*
 * Graph node that carries one CommandType for the scene objects connected after it. It accepts
 * unlimited incoming and outgoing connections and may be a prime node. It counts as valid only
 * once a type other than None is chosen, and its label is the type's name.
 */
using System;
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace Alsanor.Adv5.Adventure
{
    [Category("Adventure5")]
    [Name("Command")]
    [Description("Used to change the state of the outgoing scene object(s). Fired when scene is opened or interaction is completed.")]
    public class CommandNode : AdventureNode
    {
        public enum CommandType
        {
            /// <summary>
            /// None is the default value and keeps Validate reporting the node as invalid.
            /// </summary>
            None = 0,
            Display,
            Hide,
            EnableCollider,
            DisableCollider,
            EnableHint,
            DisableHint,
            ConsumePickup,
            DisplaySlot
        }

        public CommandType Type;

        /// <summary>
        /// In NodeCanvas, -1 means no limit on the number of connections.
        /// </summary>
        public override int maxInConnections
        {
            get { return -1; }
        }

        public override int maxOutConnections
        {
            get { return -1; }
        }

        public override bool allowAsPrime { get { return true; } }

        /// <summary>
        /// Commands may lead only to blocker, pickup, scene, line or multiple-choice nodes.
        /// </summary>
        protected override List<Type> outConnectionTargetTypes { get { return new List<Type> { typeof(BlockerNode), typeof(PickupNode), typeof(SceneNode), typeof(LineNode), typeof(MultipleChoiceNode) }; } }

        protected override void Validate()
        {
            IsValid = Type != CommandType.None;
        }

        protected override string GetValidLabelText()
        {
            return Type.ToString();
        }

        protected override string GetLabelTextColor()
        {
            return "#A29BC6";
        }
    }
}
