/*
 * Scene browser list view: scene cards, journal card, scroll rect, and the left and right slide
 * markers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.SceneBrowser
{
    public class SceneBrowserListView : MonoBehaviour
    {
        public SceneCard[] Cards;
        public JournalCard JournalCard;
        public ScrollRect ScrollRect;
        public RectTransform leftCardPosition;
        public RectTransform rightCardPosition;
    }
}
