/*
 * Holds one floating item's label and world-position follower so the controller can set its text
 * and cameras.
 */
using UnityEngine;
using TMPro;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class FloatingTextItem : MonoBehaviour
    {
        public TextMeshProUGUI Text;
        public UIFollowWorldPosition FollowWorldPosition;
    }
}
