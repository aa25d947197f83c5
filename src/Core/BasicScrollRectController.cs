/*
 * Adapts a ScrollRect to IScrollRectController, reading velocity and viewport metrics from it and
 * treating the content's active children that take part in layout as cells. Values that depend on
 * the axis use x when the ScrollRect scrolls horizontally and y otherwise.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Core
{
    public class BasicScrollRectController : IScrollRectController
    {
        private ScrollRect scrollRect;
        private readonly System.Collections.Generic.IEnumerable<ICellContainer> cells;

        public BasicScrollRectController(ScrollRect scrollRect)
        {
            this.scrollRect = scrollRect;

            // The query is deferred. Every read of CellCount, AnyCellContainer,
            // FirstCellContainer, LastCellContainer or GetActiveCells reruns it over the current
            // children and builds new BasicCellContainer wrappers, so the results follow later
            // activation changes.
            this.cells =
                scrollRect.content.GetComponentsInFirstChildren<RectTransform>()
                    .Where(rect => rect.gameObject.activeSelf &&
                                   !rect.GetComponent<LayoutElement>().ignoreLayout)
                    .Select(rect => new BasicCellContainer(rect))
                    .Cast<ICellContainer>();
        }

        public ScrollRect ScrollRect => this.scrollRect;

        public RectTransform ViewPort => ScrollRect.viewport;

        public RectTransform Content => ScrollRect.content;

        public int CellCount => this.cells.Count();

        public bool Enabled => this.ScrollRect.enabled;

        /// <summary>
        /// Only one axis is reported; when both horizontal and vertical scrolling are enabled, the
        /// horizontal value wins.
        /// </summary>
        public float Velocity => ScrollRect.horizontal ? ScrollRect.velocity.x : ScrollRect.velocity.y;

        public float ViewPortPivotPosition => ScrollRect.horizontal ? ViewPort.position.x : ViewPort.position.y;

        public float ViewPortSize => ScrollRect.horizontal
            ? ViewPort.rect.width
            : ViewPort.rect.height;

        public bool AnyCellContainer => this.cells.Any();

        public ICellContainer FirstCellContainer => this.cells.FirstOrDefault();

        public ICellContainer LastCellContainer => this.cells.LastOrDefault();

        public System.Collections.Generic.IEnumerable<ICellContainer> GetActiveCells()
        {
            return this.cells;
        }

        

    }
}
