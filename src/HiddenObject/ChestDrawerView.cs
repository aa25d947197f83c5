/*
 * Holds the chest drawer's scene references: its animator and event dispatcher, the chest slots,
 * and one start and one end anchor per slot.
 */
using Alsanor.Adv5.Core;
using UnityEngine;

namespace Alsanor.Adv5.HiddenObject
{
    public class ChestDrawerView : MonoBehaviour
    {
        public Animator Animator;
        public AnimationEventDispatcher AnimationEventDispatcher;
        public ChestView[] Chests;
        public RectTransform[] StartPositions;
        public RectTransform[] EndPositions;
    }
}
