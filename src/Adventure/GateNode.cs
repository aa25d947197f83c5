/*
 * Logical gate joining several interactables into one outcome. It accepts unlimited connections
 * but may not be a prime node. It is valid only when every incoming source is a BlockerNode or
 * PickupNode. Its label lists the root object names of the valid interactable sources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace Alsanor.Adv5.Adventure
{
    [Description("Logical gate to connect multiple blockers.")]
    [Category("Adventure5")]
    [Name("Gate")]
    public class GateNode : AdventureNode
    {
        public override int maxInConnections
        {
            get { return -1; }
        }

        public override int maxOutConnections
        {
            get { return -1; }
        }

        public override bool allowAsPrime { get { return false; } }

        protected override List<Type> outConnectionTargetTypes { get { return new List<Type> { typeof(BlockerNode), typeof(CommandNode), typeof(CompleteSceneNode) }; } }

        protected override void Validate()
        {
            // All returns true on an empty sequence, so a gate with no inputs counts as valid.
            IsValid = inConnections.All(
                c => (c.sourceNode is BlockerNode) || (c.sourceNode is PickupNode)
            );
        }

        protected override string GetValidLabelText()
        {
            string text = string.Empty;
            foreach (var connection in inConnections)
            {
                // Sources that are not InteractableNode are skipped, and invalid ones are left out
                // of the label.
                var interactable = connection.sourceNode as InteractableNode;
                if (interactable == null) continue;

                if (interactable.IsValid)
                {
                    if (text.Length > 0)
                    {
                        // Separator between names: valid sources 'Door' and 'Key' give the label
                        // 'Door' X 'Key'.
                        text += " X ";
                    }
                    text += "'" + ((InteractableNode)connection.sourceNode).AdventureSceneItem.Root.name + "'";
                }
            }
            return text;
        }

        protected override string GetLabelTextColor()
        {
            return "#3EBEC6";
        }
    }
}
