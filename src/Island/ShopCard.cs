/*
 * Abstract base view for every shop card variant. It holds the name, image, preloader and
 * asset-finality colours that all cards share.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Shared;
using PointerEventData = UnityEngine.EventSystems.PointerEventData;

namespace Alsanor.Adv5.Island
{
    public abstract class ShopCard : MonoBehaviour, ICellView, IListCard
    {
        /// <summary>
        /// The canvas group and scaler are assigned in the inspector and exposed read-only.
        /// </summary>
        [SerializeField] CanvasGroup canvasGroup;
        public CanvasGroup CanvasGroup
        {
            get { return canvasGroup; }
        }

        [SerializeField] HorizontalCellViewScaler scaler;
        public HorizontalCellViewScaler Scaler
        {
            get { return scaler; }
        }

        public TextMeshProUGUI ItemName;
        public Image ItemImage;
        public GameObject Preloader;
        public Image PreloaderProgress;
        public Image[] AssetNotFinalImages;
        public Color AssetNotFinalColor;
        public Color AssetFinalColor;
    }
}
