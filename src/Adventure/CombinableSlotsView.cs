/*
 * Scene component that holds the combinable group's animator, its three slot views and the combine
 * button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Adventure
{
    public class CombinableSlotsView : MonoBehaviour
    {
        public Animator Animator;
        public SlotView LeftSlot;
        public SlotView CenterSlot;
        public SlotView RightSlot;
        public Button CombineButton;
    }
}
