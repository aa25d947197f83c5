/*
 * Abstract base for the adventure graph's behaviour-tree nodes, holding the validation state the
 * editor reads. Subclasses set IsValid in Validate and AreConnectionsValid in ValidateConnections.
 * They use outConnectionTargetTypes to declare which node types their outgoing connections may
 * reach. OnValidate refreshes only IsValid.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using ParadoxNotion.Design;

using NodeCanvas.Framework;
using NodeCanvas.BehaviourTrees;

using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;


namespace Alsanor.Adv5.Adventure
{
    public abstract class AdventureNode : BTNode
    {
        public override int maxInConnections { get { return -1; } }
        public override int maxOutConnections { get { return -1; } }
        public override bool allowAsPrime { get { return false; } }

        // Override to return list of valid target connection types.
        protected virtual List<Type> outConnectionTargetTypes { get { return new List<Type>(); } }

        public bool IsValid { get; protected set; }
        public bool AreConnectionsValid { get; protected set; }

        public override bool showCommentsBottom { get { return true; } }

        /// <summary>
        /// This is false by default, so a node with no outgoing connections fails
        /// ValidateConnections unless a subclass overrides it.
        /// </summary>
        protected virtual bool canBeLeafNode { get { return false; } }

        protected AdventureNode()
        {
        }

        protected virtual void Validate()
        {
            IsValid = true;
        }

        protected virtual void ValidateConnections()
        {
            if (maxOutConnections == 0)
            {
                AreConnectionsValid = true;
                return;
            }

            if (outConnections.Count == 0)
            {
                AreConnectionsValid = canBeLeafNode;
                return;
            }

            AreConnectionsValid = true;
            foreach (var connection in outConnections)
            {
                connection.targetNode.GetType();
                // Contains compares exact runtime types, so a subclass of a listed type does not
                // match. With the default empty list, any outgoing connection makes the node
                // invalid.
                if (!outConnectionTargetTypes.Contains(connection.targetNode.GetType()))
                {
                    AreConnectionsValid = false;
                    break;
                }
            }
        }

        protected virtual string GetLabelTextColor()
        {
            return "white";
        }

        protected virtual string GetValidLabelText()
        {
            return name;
        }

        public override void OnValidate(Graph assignedGraph)
        {
            Validate();
        }
    }
}
