/*
 * Holds the scroll rect, canvas group and both card prototypes that the friends list controller
 * builds rows from.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
    public class FriendsListView : MonoBehaviour
    {
        public ScrollRect ScrollRect;
        public CanvasGroup CanvasGroup;
        public ProfileCardView ProfileCardView;
        public FacebookConnectCardView FacebookConnectCardView;
    }
}
