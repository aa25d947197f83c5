/*
 * Shared references for a sequence cell: title, flower text, two bars and focus point transforms.
 */
using TMPro;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Landmark
{
    public abstract class SequenceView : MonoBehaviour, ICellView
    {
        public TextMeshProUGUI Title;
        public TextMeshProUGUI FlowerText;
        public BarView Bar1;
        public BarView Bar2;
        public Transform[] FocusPoints;
    }
}
