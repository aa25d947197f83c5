/*
 * Maps screen points to iso items on the island, for tap selection and for drag hit tests. Both
 * lookups first try the 2D physics colliders of item views. If no collider matches, they convert
 * the point to a grid cell and check item footprints. Init must supply the camera before either
 * public method is called, since every ray and conversion goes through it.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class IslandSelectionProvider
    {
        private Camera camera;

        [Inject] public GridMap GridMap {get; set; }
        [Inject] public IsoItemViewControllerService IsoItemViewControllerService { get; set; }

        public void Init(Camera isoCamera)
        {
            camera = isoCamera;
        }

        /// <summary>
        /// If a view collider is under the point, the topmost such item is returned. Otherwise the
        /// item comes from the GridMap at the grid cell under the point.
        /// </summary>
        public IsoItemState GetIsoItemAtScreenPoint(Vector2 screenPoint)
        {
            var result = FindIsoItemViewControllerByCollider(screenPoint);
            if (result != null)
            {
                return result.IsoItem;
            }

            var worldPoint = camera.ScreenToWorldPoint(screenPoint);
            var gridPosition = Grid.WorldToGridPosition(worldPoint);

            return GridMap.IsoItemAt(gridPosition);
        }

        public bool IsPointOnIsoItem(IsoItemState isoItem, Vector2 screenPoint)
        {
            var controller = IsoItemViewControllerService.GetViewController(isoItem);
            // A widened circle cast is used here, so a touch that lands slightly off the item's
            // collider still counts as on the item.
            if (IsPointOnIsoItemViewCollider(controller.View, screenPoint))
            {
                return true;
            }

            var gridPosition = Grid.ScreenToGridPosition(screenPoint, camera);
            // Items of size 1 get a one-cell margin, which makes a 3x3 block around TempPosition
            // count as on the item. For example, an item at (5,5) tests bounds 4 to 6 on both
            // axes.
            if (HasIsoItemDragBorder(isoItem))
            {
                return IsInBorderForOneByOneItem(gridPosition.X, isoItem.TempPosition.X)
                       && IsInBorderForOneByOneItem(gridPosition.Y, isoItem.TempPosition.Y);
            }

            // Larger items use their exact size×size footprint starting at TempPosition. For
            // example, size 3 at (10,2) spans X 10..12 and Y 2..4.
            return IsGridPositionOnIsoItem(isoItem, gridPosition);
        }

        private IsoItemViewController FindIsoItemViewControllerByCollider(Vector2 screenPoint)
        {
            var ray = camera.ScreenPointToRay(screenPoint);
            var hitInfos = Physics2D.GetRayIntersectionAll(ray);
            // When the ray crosses several item colliders, the controller with the highest sorting
            // order wins, which is the item drawn on top.
            IsoItemViewController chosen = null;
            for (int i = 0; i < hitInfos.Length; i++)
            {
                var hitInfo = hitInfos[i];
                if (hitInfo.collider != null)
                {
                    var view = hitInfo.collider.GetComponentInParent<IsoItemView>();
                    if (view != null)
                    {
                        var controller = IsoItemViewControllerService.GetViewController(view);
                        if (chosen == null)
                        {
                            chosen = controller;
                        }
                        else if (controller != null && controller.GetSortingOrder() > chosen.GetSortingOrder())
                        {
                            chosen = controller;
                        }
                    }
                }
            }

            return chosen;
        }

        private bool IsPointOnIsoItemViewCollider(IsoItemView isoItemview, Vector2 screenPoint)
        {
            var p = new Vector3(screenPoint.x, screenPoint.y, 0);
            var ray = camera.ScreenPointToRay(p);
            var dpi = Screen.dpi;
            // The touch radius is 0.4 × dpi pixels, scaled to world units by orthographicSize /
            // Screen.height and floored at 1. For example, dpi 300 gives 120 px, and with size 600
            // and height 1200 that becomes 60 units. If Unity reports dpi 0, the radius falls back
            // to the floor of 1.
            var touchRadiusInPixels = dpi * 0.4f;
            var touchRadiusInUnity = Mathf.Max(1, touchRadiusInPixels * camera.orthographicSize / Screen.height);
            var hitInfos = Physics2D.CircleCastAll(ray.origin, touchRadiusInUnity, ray.direction);
            for (int i = 0; i < hitInfos.Length; i++)
            {
                var hitInfo = hitInfos[i];
                if (hitInfo.collider != null)
                {
                    var view = hitInfo.collider.GetComponentInParent<IsoItemView>();
                    // Only a hit on this item's own view counts. Other items inside the circle are
                    // ignored.
                    if (view != null && view == isoItemview)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static bool IsInBorderForOneByOneItem(int gridValue, int itemValue)
        {
            return gridValue.IsInBounds(itemValue - 1, itemValue + 1);
        }

        private bool HasIsoItemDragBorder(IsoItemState isoItem)
        {
            return isoItem.Config.Size == 1;
        }

        private bool IsGridPositionOnIsoItem(IsoItemState isoItem, IntVector gridPosition)
        {
            var size = isoItem.Config.Size;
            var minX = isoItem.TempPosition.X;
            var isInBoundsX = gridPosition.X.IsInBounds(minX, minX + size - 1);
            var minY = isoItem.TempPosition.Y;
            var isInBoundsY = gridPosition.Y.IsInBounds(minY, minY + size - 1);

            return isInBoundsX && isInBoundsY;
        }
    }
}
