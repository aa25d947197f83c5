/*
 * Interactable node for pickups, with a sprite for the inventory. It allows unlimited connections,
 * may be a leaf, and can lead to commands, finish-scene, blocker, combine, hide-note, gate and
 * line nodes. Its connection check adds one rule on top of the base checks: at most one outgoing
 * connection may target a LineNode.
 */
using System;
using System.Collections.Generic;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace Alsanor.Adv5.Adventure
{
    [Name("Pickup")]
    [Category("Adventure5")]
    [Description("Items that can be picked up in the scene. They can appear in the inventory or in the note ui.")]
    public class PickupNode : InteractableNode
    {
        public Sprite InventoryRepresentation;
        /// <summary>
        /// The limit on outgoing connections to LineNodes.
        /// </summary>
        private const int MaxLineNodesConnections = 1;

        public sealed override int maxInConnections
        {
            get { return -1; }
        }

        public sealed override int maxOutConnections
        {
            get { return -1; }
        }

        protected override bool canBeLeafNode { get { return true; } }

        protected override List<Type> outConnectionTargetTypes { get { return new List<Type> { typeof(CommandNode), typeof(CompleteSceneNode), typeof(BlockerNode), typeof(CombinePickupsNode), typeof(HideNoteUINode), typeof(GateNode), typeof(LineNode) }; } }

        /// <summary>
        /// The base check runs first, and this override can only turn the result invalid, never
        /// back to valid. Example: two line outputs push the count to 2, which exceeds 1, so the
        /// node is marked invalid and the loop stops early.
        /// </summary>
        protected override void ValidateConnections()
        {
            base.ValidateConnections();

            var lineNodeCount = 0;
            foreach (var outConnection in outConnections)
            {
                var target = outConnection.targetNode;
                var lineNode = target as LineNode;
                if (lineNode != null)
                {
                    lineNodeCount++;

                    if (lineNodeCount > MaxLineNodesConnections)
                    {
                        AreConnectionsValid = false;
                        return;
                    }
                }
            }
        }

        protected override string GetLabelTextColor()
        {
            return "#00C081";
        }
    }
}
