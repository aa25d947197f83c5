/*
 * Graph node that finishes the scene. It takes exactly one incoming and one outgoing connection,
 * and the outgoing connection must target a SceneNode. Its connections count as valid only when
 * that target exists and is itself valid. Its label shows the name of the target scene's
 * GameObject.
 */
using System;
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace Alsanor.Adv5.Adventure
{
    [Category("Adventure5")]
    [Description("Mark the scene to be finished after the ingoing node is completed.")]
    [Name("Finish Scene")]
    public class CompleteSceneNode : AdventureNode
    {
        public override int maxInConnections
        {
            get { return 1; }
        }

        public override int maxOutConnections
        {
            get { return 1; }
        }

        public override bool allowAsPrime { get { return false; } }

        protected override List<Type> outConnectionTargetTypes { get { return new List<Type> { typeof(SceneNode) }; } }

        /// <summary>
        /// Only the first outgoing connection is checked, which is enough because maxOutConnections
        /// is 1. With no outgoing connection the node is invalid.
        /// </summary>
        protected override void ValidateConnections()
        {
            if (outConnections.Count > 0)
            {
                var targetSceneNode = outConnections[0].targetNode as SceneNode;
                AreConnectionsValid = targetSceneNode != null && targetSceneNode.IsValid;
            }
            else
            {
                AreConnectionsValid = false;
            }
        }

        protected override string GetValidLabelText()
        {
            // Reads the same first outgoing connection that ValidateConnections checks.
            var targetSceneNode = outConnections[0].targetNode as SceneNode;
            return targetSceneNode.Scene.name;
        }

        protected override string GetLabelTextColor()
        {
            return "#D86265";
        }
    }
}
