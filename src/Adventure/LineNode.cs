/*
 * Graph node for one spoken or shown line, keyed by a localisation string. It can be tied to a
 * scene item and flagged as a tracking checkpoint. It takes one input and up to ten outputs to
 * command, line or finish-scene nodes, and it may be a leaf.
 */
using System;
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace Alsanor.Adv5.Adventure
{
    [Description("")]
    [Category("Adventure5")]
    [Name("Line")]
    public class LineNode : AdventureNode
    {
        public string LocalizationString;
        public bool IsTrackingCheckpoint;

        public AdventureSceneItem AdventureSceneItem;

        public override int maxInConnections
        {
            get { return 1; }
        }

        public override int maxOutConnections
        {
            get { return 10; }
        }

        public override bool allowAsPrime { get { return false; } }

        protected override bool canBeLeafNode { get { return true; } }

        protected override List<Type> outConnectionTargetTypes { get { return new List<Type> { typeof(CommandNode), typeof(LineNode), typeof(CompleteSceneNode) }; } }

        /// <summary>
        /// The label is built on separate lines: the quoted key, then the item name in green if one
        /// is set, then a checkpoint marker, e.g. 'intro.line' followed by the item name.
        /// </summary>
        protected override string GetValidLabelText()
        {
            string val = $"'{LocalizationString}'";
            if (AdventureSceneItem != null)
            {
                val += $"\r\n <color=#00C081>{AdventureSceneItem.name}</color>";
            }

            if (IsTrackingCheckpoint)
            {
                val += "\r\n<color=#9478c3>checkpoint</color>";
            }

            return val;
        }

        protected override string GetLabelTextColor()
        {
            return "#C6C169";
        }
    }
}
