/*
 * Editor node for a blocker item that must be unlocked. It is listed under Adventure5 and allows
 * unlimited connections in both directions.
 */
using System;
using System.Collections.Generic;

using ParadoxNotion.Design;

namespace Alsanor.Adv5.Adventure
{
    [Category("Adventure5")]
    [Name("Blocker")]
    [Description("Blocker item that must be unlocked (i.e. by item use or touch.)")]
    public class BlockerNode : InteractableNode
    {
        public BlockerNode()
        {
        }

        public override int maxInConnections { get { return -1; } }
        public override int maxOutConnections { get { return -1; } }

        /// <summary>
        /// These are the types AdventureNode.ValidateConnections accepts for a blocker's outputs,
        /// matched exactly. They cover every output AdventureSceneConfig reads from a blocker:
        /// commands, gates, lines, hide-note UI, complete-scene and pickups.
        /// </summary>
        protected override List<Type> outConnectionTargetTypes
        {
            get
            {
                // A new list is built on every read.
                List<Type> outConnectionTargetTypes = new List<Type>();

                outConnectionTargetTypes.Add(typeof(CommandNode));
                outConnectionTargetTypes.Add(typeof(GateNode));
                outConnectionTargetTypes.Add(typeof(LineNode));
                outConnectionTargetTypes.Add(typeof(HideNoteUINode));
                outConnectionTargetTypes.Add(typeof(CompleteSceneNode));
                outConnectionTargetTypes.Add(typeof(PickupNode));

                return outConnectionTargetTypes;
            }
        }

        protected override string GetLabelTextColor()
        {
            return "#4E9CC6";
        }
    }
}
