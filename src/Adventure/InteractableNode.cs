/*
 * Base editor node for items placed in the scene. It carries the scene item plus the note, hint
 * and tracking-checkpoint settings that AdventureSceneConfig copies into pickup and blocker
 * components.
 */
using UnityEngine;

using ParadoxNotion.Design;
using NodeCanvas.Framework;

using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Adventure
{
    [Category("Adventure5")]
    [DoNotList]
    public class InteractableNode : AdventureNode
    {
        public AdventureSceneItem AdventureSceneItem;
        public bool HasHint = false;
        public bool IsTrackingCheckpoint = false;
        public string NoteText = string.Empty;

        public InteractableNode()
        {
        }

        public override bool allowAsPrime { get { return false; } }

        protected override void Validate()
        {
            // Valid only once a scene item is assigned; the label text below reads that item's
            // name.
            IsValid = AdventureSceneItem != null;
        }

        protected override string GetValidLabelText()
        {
            string validLabel = string.Empty;

            // The label is rich text with one line per part: an optional note marker, the item
            // name, then the hint and checkpoint markers.
            if (NoteText.Length > 0)
            {
                validLabel += "<color=#A7C378>Displayed as note</color>" + "\r\n";
            }

            validLabel += AdventureSceneItem.name;

            if (HasHint)
            {
                validLabel+= "\r\n<color=#A7C378>hint</color>";
            }

            if (IsTrackingCheckpoint)
            {
                validLabel += "\r\n<color=#9478c3>checkpoint</color>";
            }

            return validLabel;
        }
    }
}
