/*
 * Scene component for one inventory slot: the item image and the slot's animator.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Adventure
{
    public class SlotView : MonoBehaviour
    {
        public Image ItemImage;
        public Animator Animator;
    }
}
