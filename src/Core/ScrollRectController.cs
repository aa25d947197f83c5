/*
 * Virtualises a Unity ScrollRect: each data item gets a light container GameObject under the
 * content, sized from its prototype's layout components, and only containers that overlap the
 * viewport get a cell view controller with a real view. UpdateData rebuilds the containers and
 * then checks visibility. Every scroll event checks it again. A controller taken off a container
 * goes into a pool keyed by its type and is reused before a new view is instantiated. Subclasses
 * choose the controller type for each item, and that type is also the key into the prototype
 * dictionary. Enable and Disable pass the state to active and pooled controllers alike.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Core
{
    public abstract class ScrollRectController<TCellData, TCellViewController, TCellView> : IDisposable, IScrollRectController
        where TCellViewController : CellViewController<TCellData, TCellView>
        where TCellView : MonoBehaviour, ICellView
    {
        /// <summary>
        /// One container per data index; the list only grows, and containers past CellCount are
        /// hidden instead of removed.
        /// </summary>
        protected List<CellContainer<TCellData, TCellViewController, TCellView>> cellContainers = new List<CellContainer<TCellData, TCellViewController, TCellView>>();

        /// <summary>
        /// Controllers detached from containers, keyed by their runtime type, waiting for reuse.
        /// </summary>
        private Dictionary<Type, List<TCellViewController>> cellViewControllerPool = new Dictionary<Type, List<TCellViewController>>();

        /// <summary>
        /// Keyed by the Type returned from GetCellViewControllerType, so each type that method can
        /// return needs an entry here, or the lookups throw KeyNotFoundException.
        /// </summary>
        private Dictionary<Type, TCellView> prototypeCells;

        /// <summary>
        /// Reused buffers for the viewport's world rectangle and corners, refilled on each
        /// visibility check.
        /// </summary>
        private Rect contentRect;
        private readonly Vector3[] corners = new Vector3[4];

        [Inject]
        public InjectionFactory InjectionFactory { get; set; }

        public ScrollRect ScrollRect { get; private set; }

        public RectTransform ViewPort => ScrollRect.viewport;

        public RectTransform Content => ScrollRect.content;

        public int CellCount { get; private set; }

        public bool Enabled { get; private set; }

        /// <summary>
        /// Velocity, pivot and size read the x axis when the ScrollRect scrolls horizontally and
        /// the y axis otherwise.
        /// </summary>
        public float Velocity => ScrollRect.horizontal
            ? ScrollRect.velocity.x
            : ScrollRect.velocity.y;

        public float ViewPortPivotPosition => ScrollRect.horizontal
            ? ViewPort.position.x
            : ViewPort.position.y;

        public float ViewPortSize => ScrollRect.horizontal
            ? ViewPort.rect.width
            : ViewPort.rect.height;

        public bool AnyCellContainer => cellContainers.Any();

        public ICellContainer FirstCellContainer => cellContainers.FirstOrDefault();

        public ICellContainer LastCellContainer => cellContainers.LastOrDefault();

        /// <summary>
        /// Must return a type that derives from TCellViewController, because the result is created
        /// through InjectionFactory and then cast.
        /// </summary>
        protected abstract Type GetCellViewControllerType(TCellData cellData, int index);

        /// <summary>
        /// Prototypes are deactivated so the templates themselves stay hidden; views are
        /// instantiated from them on demand.
        /// </summary>
        public virtual void Init(ScrollRect scrollRect, Dictionary<Type, TCellView> prototypeCells)
        {
            this.ScrollRect = scrollRect;
            this.Enabled = scrollRect.enabled;

            this.prototypeCells = prototypeCells;

            scrollRect.onValueChanged.AddListener(OnScrollValueChanged);

            foreach (TCellView cell in prototypeCells.Values)
            {
                cell.gameObject.SetActive(false);
            }
        }

        public virtual void UpdateData(List<TCellData> data)
        {
            // Containers must hold the new data and layout first; forcing a canvas update then
            // gives them real positions before visibility is tested.
            SetupCellContainers(data);

            Canvas.ForceUpdateCanvases();

            HandlePositionChanged();
        }

        public virtual void Dispose()
        {
            // Listeners are removed first, so scroll events don't reach containers that are being
            // disposed.
            if (ScrollRect != null)
            {
                ScrollRect.onValueChanged.RemoveListener(OnScrollValueChanged);
            }

            foreach (var cellContainer in cellContainers)
            {
                cellContainer.Dispose();
            }

            cellContainers.Clear();

            // Pooled controllers aren't owned by any container, so they must be disposed
            // separately.
            foreach (var cellViewControllerList in cellViewControllerPool.Values)
            {
                foreach (var cellViewController in cellViewControllerList)
                {
                    cellViewController.Dispose();
                }
            }

            cellViewControllerPool.Clear();
        }

        public virtual void Enable()
        {
            if (!Enabled)
            {
                Enabled = true;

                ScrollRect.enabled = true;

                foreach (CellContainer<TCellData, TCellViewController, TCellView> cell in GetActiveCells())
                {
                    var cellViewController = cell.GetCellViewController();
                    cellViewController.Enable();
                }

                // Pooled controllers change state too, so a controller that is reused later
                // already matches Enabled.
                foreach (var cellViewControllerList in cellViewControllerPool.Values)
                {
                    foreach (var cellViewController in cellViewControllerList)
                    {
                        cellViewController.Enable();
                    }
                }
            }
        }

        public virtual void Disable()
        {
            if (Enabled)
            {
                this.Enabled = false;

                ScrollRect.enabled = false;

                foreach (CellContainer<TCellData, TCellViewController, TCellView> cell in GetActiveCells())
                {
                    var cellViewController = cell.GetCellViewController();
                    cellViewController.Disable();
                }

                foreach (var cellViewControllerList in cellViewControllerPool.Values)
                {
                    foreach (var cellViewController in cellViewControllerList)
                    {
                        cellViewController.Disable();
                    }
                }
            }
        }

        public IEnumerable<ICellContainer> GetActiveCells() =>
            cellContainers
                .Where(c => c.IsActive)
                .Cast<ICellContainer>();

        /// <summary>
        /// Example: index 12 with CellCount 10 is clamped to 9; an empty list returns at once.
        /// </summary>
        public virtual void CenterCell(int index)
        {
            if (CellCount < 1)
            {
                return;
            }

            // Rebuild the layout now so the target cell's localPosition is current before the
            // content is moved to it.
            LayoutRebuilder.ForceRebuildLayoutImmediate(Content);

            index = Mathf.Clamp(index, 0, CellCount - 1);

            var currentCell = cellContainers[index];

            // Moving the content by the negative of the cell's local position along the scroll
            // axis brings that cell to the content origin.
            Content.localPosition = !ScrollRect.horizontal ?
                new Vector2(Content.localPosition.x, -currentCell.RectTransform.localPosition.y) :
                new Vector2(-currentCell.RectTransform.localPosition.x, Content.localPosition.y);

            // Velocity is cleared so inertia doesn't move the content away from the cell;
            // reassigning the clamped normalized positions pulls the content back inside its
            // scroll bounds.
            ScrollRect.velocity = Vector2.zero;
            ScrollRect.horizontalNormalizedPosition = Mathf.Clamp01(ScrollRect.horizontalNormalizedPosition);
            ScrollRect.verticalNormalizedPosition = Mathf.Clamp01(ScrollRect.verticalNormalizedPosition);

            HandlePositionChanged();
        }

        protected virtual void HandlePositionChanged()
        {
            var viewportPivotPosition = ViewPortPivotPosition;
            var viewPortSize = ViewPortSize;

            for (var i = 0; i < CellCount; i++)
            {
                var cellContainer = cellContainers[i];

                // A container is activated or deactivated only when its state differs from its
                // visibility, so on a still frame nothing is pooled or created.
                if (cellContainer.IsActive && !IsCellVisible(cellContainer, viewportPivotPosition, viewPortSize))
                {
                    DeactivateCellContainer(cellContainer);
                }
                else if (!cellContainer.IsActive && IsCellVisible(cellContainer, viewportPivotPosition, viewPortSize))
                {
                    ActivateCellContainer(cellContainer, i);
                }
            }
        }

        /// <summary>
        /// Attaches a controller even when the cell is off-screen; the next position check can
        /// detach it again if it still isn't visible.
        /// </summary>
        protected TCellViewController GetOrActivateCellViewController(int index)
        {
            var cellContainer = cellContainers[index];

            if (!cellContainer.IsActive)
            {
                ActivateCellContainer(cellContainer, index);
            }

            return cellContainer.GetCellViewController();
        }

        private void SetupCellContainers(List<TCellData> data)
        {
            // CellCount is set before the loops, and HandlePositionChanged walks only up to it.
            CellCount = data.Count;

            // First create all missing cell containers
            for (var i = cellContainers.Count; i < CellCount; i++)
            {
                // New containers go on the content's layer and are parented without keeping world
                // position, so they take the content's space.
                var cellGameObject = new GameObject($"Cell - {i}")
                {
                    layer = ScrollRect.content.gameObject.layer
                };
                cellGameObject.transform.SetParent(ScrollRect.content, false);

                var cellRectTransform = cellGameObject.GetComponent<RectTransform>();
                // A new GameObject has a plain Transform, so GetComponent returns null and
                // AddComponent swaps in a RectTransform.
                if (null == cellRectTransform)
                {
                    cellRectTransform = cellGameObject.AddComponent<RectTransform>();
                }

                var cellContainer = new CellContainer<TCellData, TCellViewController, TCellView>(cellRectTransform);

                cellContainers.Add(cellContainer);
            }

            // Deactivate all cell containers and initialize them with new data
            for (var i = 0; i < cellContainers.Count; i++)
            {
                var cellContainer = cellContainers[i];

                // Forced detachment puts every current controller back in the pool before the
                // container takes new data.
                DeactivateCellContainer(cellContainer, forceDeactivation: true);

                // Containers past the new item count stay in the list but their GameObjects are
                // switched off.
                cellContainer.SetGameObjectActive(i < CellCount);

                if (i < data.Count)
                {
                    var cellViewControllerType = GetCellViewControllerType(data[i], i);
                    // The layout element and the scaler of the matching prototype set the
                    // container's size without instantiating a view.
                    var prototype = prototypeCells[cellViewControllerType];

                    cellContainer.Init(data[i], i, prototype.GetComponent<LayoutElement>(),
                        prototype.GetComponent<HorizontalCellViewScaler>());
                }
            }
        }

        private void ActivateCellContainer(CellContainer<TCellData, TCellViewController, TCellView> container, int index)
        {
            // The controller type is chosen again from the container's own data and index, so a
            // reused controller always matches the current item.
            TCellViewController cellViewController = GetOrCreateCellViewControllerForData(container.GetCellData(), index);
            container.SetCellViewController(cellViewController);

            // A newly attached controller takes the scroller's current Enabled state.
            if (Enabled)
            {
                cellViewController.Enable();
            }
            else
            {
                cellViewController.Disable();
            }
        }

        private void DeactivateCellContainer(CellContainer<TCellData, TCellViewController, TCellView> container, bool forceDeactivation = false)
        {
            TCellViewController cellViewController = container.GetCellViewController();

            if (null != cellViewController)
            {
                // The controller goes back into the pool only when the container reports that it
                // was removed.
                if (container.RemoveCellViewController(forceDeactivation))
                {
                    cellViewControllerPool.AddElementToList(cellViewController.GetType(), cellViewController);
                }
            }
        }

        private TCellViewController GetOrCreateCellViewControllerForData(TCellData data, int index)
        {
            Type cellViewControllerType = GetCellViewControllerType(data, index);

            // Reuse comes first; a new view and controller are built only when the pool has none
            // of this type.
            TCellViewController cellViewController = cellViewControllerPool.PopElementFromList(cellViewControllerType);

            if (null == cellViewController)
            {
                TCellView prototypeCell = prototypeCells[cellViewControllerType];
                TCellView cellView = UnityEngine.Object.Instantiate(prototypeCell);

                cellViewController = (TCellViewController)InjectionFactory.Create(cellViewControllerType);
                cellViewController.Init(cellView);
            }

            return cellViewController;
        }

        private bool IsCellVisible(CellContainer<TCellData, TCellViewController, TCellView> container, float viewPortPivotPosition, float viewPortSize)
        {
            // The viewport is measured in world space on each call, so the result follows the
            // viewport if it moves or resizes.
            GetWorldRect(ViewPort, ref this.contentRect);

            return container
                .GetBounds(viewPortPivotPosition, viewPortSize)
                .Overlaps(this.contentRect);
        }

        private void GetWorldRect(RectTransform rectTransform, ref Rect rect)
        {
            // GetWorldCorners returns bottom-left, top-left, top-right, bottom-right, so corners 0
            // and 2 are the rectangle's min and max.
            rectTransform.GetWorldCorners(corners);
            rect.min = corners[0];
            rect.max = corners[2];
        }

        private void OnScrollValueChanged(Vector2 position)
        {
            HandlePositionChanged();
        }
    }
}
