/*
 * Drives the horizontal scroll list of seasonal collection cells, all of one cell controller type
 * built from a single template. Each data update resets the list to its left edge and hides a
 * decoration object, which a value-changed listener shows again once the list is scrolled right.
 * The popup calls UpdateConstructionTimers every second to refresh each live cell's timer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class SeasonalScrollListController : ScrollRectController<SeasonalConfig.CollectionItemConfig, SeasonalCellViewController, SeasonalCellView>
    {
        private GameObject scrollListDeco;

        /// <summary>
        /// The decoration must be stored before UpdateData runs, because UpdateData hides it.
        /// </summary>
        public void Init(ScrollRect scrollRect, SeasonalCellView contentTemplate, GameObject scrollListDeco, List<SeasonalConfig.CollectionItemConfig> data)
        {
            this.scrollListDeco = scrollListDeco;

            base.Init(scrollRect, new Dictionary<System.Type, SeasonalCellView>
            {
                {typeof(SeasonalCellViewController), contentTemplate}
            });
            UpdateData(data);
            RegisterDragListener();
        }

        public override void UpdateData(List<SeasonalConfig.CollectionItemConfig> data)
        {
            // reset position
            ScrollRect.horizontalNormalizedPosition = 0;
            ScrollRect.content.localPosition = new Vector3(0, ScrollRect.content.localPosition.y);
            scrollListDeco.SetActive(false);

            base.UpdateData(data);
        }

        private void RegisterDragListener()
        {
            ScrollRect.onValueChanged.AddListener((pos)=>{
                // Shown for any horizontal position above 0, that is, once the list leaves its
                // left edge.
                scrollListDeco.SetActive(pos.x > 0);
            });
        }

        public override void Dispose()
        {
            // Removes every value-changed listener on the ScrollRect, not only the one this class
            // added.
            ScrollRect.onValueChanged.RemoveAllListeners();

            base.Dispose();
        }

        public void UpdateConstructionTimers()
        {
            for (int i = 0; i < cellContainers.Count; i++)
            {
                var cellContainer = cellContainers[i];
                var cellViewController = cellContainer.GetCellViewController();
                // Containers without a controller are skipped.
                if (cellViewController != null)
                {
                    cellViewController.RefreshConstructionTimer();
                }
            }
        }

        protected override System.Type GetCellViewControllerType(SeasonalConfig.CollectionItemConfig cellData, int index)
        {
            return typeof(SeasonalCellViewController);
        }
    }
}
