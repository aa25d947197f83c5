/*
 * Scene references for a drawer: its animator, gift image and container object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.HiddenObject
{
    public class DrawerView : MonoBehaviour
    {
        public Animator Animator;
        public Image GiftImage;
        public GameObject DrawerContainer;
    }
}
