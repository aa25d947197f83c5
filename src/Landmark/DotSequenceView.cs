/*
 * Sequence cell view for a dot, adding a checkmark object.
 */
using UnityEngine;

namespace Alsanor.Adv5.Landmark
{
    public class DotSequenceView : SequenceView
    {
        public GameObject Checkmark;
    }
}
