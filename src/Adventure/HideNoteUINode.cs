/*
 * Terminal graph node: it accepts one incoming connection, allows no outgoing ones and cannot be a
 * prime node.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace Alsanor.Adv5.Adventure
{
    [Category("Adventure5")]
    [Description("Hide the note UI after displaying a pickup item as note.")]
    [Name("HideNoteUI")]
    public class HideNoteUINode : AdventureNode
    {
        public override int maxInConnections
        {
            get { return 1; }
        }

        public override int maxOutConnections
        {
            get { return 0; }
        }

        public override bool allowAsPrime { get { return false; } }
    }
}
