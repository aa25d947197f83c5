/*
 * Holds the prefab that FloatingFriendController clones for each floating friend picture.
 */
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class FloatingFriendView : MonoBehaviour
    {
        public FloatingFriendItem friendPrefab;
    }
}
