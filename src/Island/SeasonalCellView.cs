/*
 * Holds the UI references for one seasonal collection cell. SeasonalCellViewController fills them
 * and toggles the icon, check mark, timer and texts according to the item's collection and
 * construction state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class SeasonalCellView : MonoBehaviour, ICellView
    {
        public Image SeasonalIcon;
        public Image CheckMark;
        public Image TimerIcon;
        public Image TimerProgress;
        public TextMeshProUGUI Title;
        public Image SeasonalItem;
        public Button ShowButton;
        public Image ShowButtonImage;
        public TextMeshProUGUI ShowButtonText;
        public TextMeshProUGUI CollectedText;
        public TextMeshProUGUI UnderConstructionText;
    }
}
