/*
 * Holds the perfect-round banner's animator and event dispatcher, plus its main label and the
 * label's effects copy.
 */
using Alsanor.Adv5.Core;
using TMPro;
using UnityEngine;

namespace Alsanor.Adv5.HiddenObject
{
    public class PerfectView : MonoBehaviour
    {
        public Animator Animator;
        public AnimationEventDispatcher AnimationEventDispatcher;
        public TextMeshProUGUI Text;
        public TextMeshProUGUI VFXText;
    }
}
