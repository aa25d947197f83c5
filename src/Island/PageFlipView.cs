/*
 * Inspector references for the four photobook pages and their two containers, which
 * PageFlipController reparents and fades.
 */
using UnityEngine;

namespace Alsanor.Adv5.Island {
    public class PageFlipView : MonoBehaviour {
        public CanvasGroup indexLeft;
        public CanvasGroup indexRight;
        public CanvasGroup detailLeft;
        public CanvasGroup detailRight;
        public RectTransform IndexContainer;
        public RectTransform DetailContainer;
    }
}
