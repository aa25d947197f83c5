/*
 * Editor node that combines several pickup inputs into one resulting pickup. Its label names its
 * valid pickup inputs. ValidateConnections adds the rule that its outputs reach exactly one
 * PickupNode, which AdventureSceneConfig hands to each input pickup as the combination result.
 */
using System;
using System.Collections.Generic;

using ParadoxNotion.Design;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;

namespace Alsanor.Adv5.Adventure
{
    [Name("Combine Pickups")]
    [Description("Combine two pickup items to create a diffrent one.")]
    [Category("Adventure5")]
    public class CombinePickupsNode : AdventureNode
    {
        public CombinePickupsNode()
        {
        }

        public override int maxInConnections { get { return -1; } }
        public override int maxOutConnections { get { return -1; } }
        public override bool allowAsPrime { get { return false; } }

        protected override List<Type> outConnectionTargetTypes
        {
            get
            {
                var outConnectionTargetTypes = new List<Type>();

                outConnectionTargetTypes.Add(typeof(PickupNode));
                outConnectionTargetTypes.Add(typeof(CommandNode));

                return outConnectionTargetTypes;
            }
        }

        protected override string GetValidLabelText()
        {
            string validLabel = string.Empty;

            // Non-pickup sources and invalid pickups are skipped. Valid names are joined with " X
            // ", so inputs whose items' roots are named A and B give "A X B".
            foreach (Connection connection in inConnections)
            {
                var pickupNode = connection.sourceNode as PickupNode;

                if (pickupNode == null || pickupNode.IsValid == false)
                {
                    continue;
                }

                if (validLabel.Length > 0)
                {
                    validLabel += " X ";
                }

                validLabel += ((PickupNode)connection.sourceNode).AdventureSceneItem.Root.name;
            }

            return validLabel;
        }

        protected override void ValidateConnections()
        {
            // With no outputs, the base leaves AreConnectionsValid false because canBeLeafNode
            // stays false, and the block below does not run.
            base.ValidateConnections();

            // When outputs exist, the result here replaces the base result: true exactly when one
            // output targets a PickupNode. A second pickup target sets false at once, and no
            // pickup target at all also gives false.
            if (outConnections.Count > 0)
            {
                bool gotPickupNode = false;

                foreach (var connectionTargetType in outConnections)
                {
                    if (connectionTargetType.targetNode is PickupNode)
                    {
                        if (gotPickupNode)
                        {
                            AreConnectionsValid = false;
                            return;
                        }
                        else
                        {
                            gotPickupNode = true;
                        }
                    }
                }

                AreConnectionsValid = gotPickupNode;
            }
        }

        protected override string GetLabelTextColor()
        {
            return "##3EBEC6";
        }
    }

}
