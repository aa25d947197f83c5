/*
 * Scene references on each floating friend prefab: the picture, the container the rise tween
 * moves, the world-follow component and the fading canvas group.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class FloatingFriendItem : MonoBehaviour
    {
        public Image UserPicture;
        public RectTransform AnimationContainer;
        public UIFollowWorldPosition FollowWorldPosition;
        public CanvasGroup CanvasGroup;
    }
}
