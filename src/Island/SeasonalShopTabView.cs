/*
 * Seasonal shop tab view with an icon, a canvas group that hides the tab while loading, and a
 * progress preloader.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.Island
{
    public class SeasonalShopTabView : ShopTabView
    {
        public ColorFxImage Icon;
        public CanvasGroup CanvasGroup;

        public GameObject Preloader;
        public Image PreloaderProgress;
    }
}
