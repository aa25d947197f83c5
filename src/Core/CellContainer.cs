/*
 * Holds one scroll cell slot: a RectTransform, its data and index, and at most one view controller
 * that can be attached and detached. Init sets the index, data, layout and scaler limits.
 * SetCellViewController then parents the view, fills it with the stored data and shows it, while
 * RemoveCellViewController hides and releases it. GetBounds reports the slot's world rectangle,
 * adjusted by the same scale curve HorizontalCellViewScaler applies, so bounds checks match the
 * scaled view.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Core
{
    public class CellContainer<TCellData, TCellViewController, TCellView> : IDisposable, ICellContainer
        where TCellViewController : CellViewController<TCellData, TCellView>
        where TCellView : MonoBehaviour, ICellView
    {
        private readonly RectTransform container;

        private TCellData cellData;
        private TCellViewController cellViewController;

        private Vector2 localOffset;

        /// <summary>
        /// Both stay 1 unless a scaler is supplied; when both are 1, GetBounds skips the scale
        /// adjustment.
        /// </summary>
        private float minScale = 1f;
        private float maxScale = 1f;

        // Preallocate to avoid garbage
        private Rect bounds = new Rect();
        private Vector3[] corners = new Vector3[4];

        public CellContainer(RectTransform container)
        {
            this.container = container;
        }

        public int Index { get; private set; }
        public bool IsActive => this.cellViewController != null;

        public void Init(TCellData cellData, int index, LayoutElement layout, HorizontalCellViewScaler scaler)
        {
            // Index is set before UpdateCellData so an attached controller is updated with the new
            // index.
            Index = index;
            UpdateCellData(cellData);
            container.CopyLayoutElementFrom(layout);
            CopyScalerValues(scaler);
        }

        public void UpdateCellData(TCellData cellData)
        {
            this.cellData = cellData;
            if (this.cellViewController != null)
                this.cellViewController.Update(cellData, Index);
        }

        public RectTransform RectTransform => this.container;

        public TCellData GetCellData()
        {
            return this.cellData;
        }

        public void SetCellViewController(TCellViewController cellViewController)
        {
            // An already attached controller is kept, and the new one is ignored and never
            // activated.
            if (IsActive)
                return;

            this.cellViewController = cellViewController;
            this.cellViewController.AddToContainer(this.container);
            this.cellViewController.Update(cellData, Index);
            this.cellViewController.SetActive(true);
        }

        public TCellViewController GetCellViewController()
        {
            return this.cellViewController;
        }

        public bool RemoveCellViewController(bool forceDeactivation)
        {
            // Returns false when nothing is attached, or when the controller asks to stay active
            // and removal is not forced; only true means the controller was detached.
            if (!IsActive || !forceDeactivation && cellViewController.stayActive)
                return false;

            this.cellViewController.SetActive(false);
            this.cellViewController = null;
            return true;
        }

        public void SetGameObjectActive(bool status)
        {
            this.container.gameObject.SetActive(status);
        }

        public bool IsGameObjectActive()
        {
            return this.container.gameObject.activeSelf;
        }

        public void Dispose()
        {
            // Without an attached controller, nothing is disposed or destroyed.
            if (IsActive)
            {
                cellViewController.Dispose();
                GameObject.Destroy(this.container.gameObject);
            }
        }

        /**
         * Can be used to retrieve the world bounds of the container without instanciating
         * additional vectors and creating garbage. It reuses the bounds object and fills it
         * with the world corners.
         */
        public Rect GetBounds(float viewPortPivotPosition, float viewPortSize)
        {
            container.GetWorldCorners(corners);

            bounds.min = corners[0];
            bounds.max = corners[2];

            // Example: viewport 1000, distance 250 and scales 0.8 to 1 give scale 0.95. For a
            // 200x100 rect the offset is 6.25 + 5 = 11.25 in x and 2.5 in y, and the size becomes
            // 190x95. Setting size keeps the min corner, so the half-size terms recentre the
            // shrunken rect on its old centre.
            if (minScale != 1f || maxScale != 1f)
            {
                float distance = viewPortPivotPosition - container.position.x;
                float scale = HorizontalCellViewScaler.GetScaleFactor(distance, viewPortSize, minScale, maxScale);
                localOffset.x = HorizontalCellViewScaler.GetLocalOffset(distance, scale, maxScale)
                    - bounds.size.x * (scale - 1) / 2;
                localOffset.y = -bounds.size.y * (scale - 1) / 2;

                bounds.center += localOffset;
                bounds.size *= scale;
            }

            return bounds;
        }

        private void CopyScalerValues(HorizontalCellViewScaler scaler)
        {
            // Unity's object test treats a missing or destroyed scaler as absent, which leaves
            // both scales at 1.
            if (scaler)
            {
                minScale = scaler.MinScale;
                maxScale = scaler.MaxScale;
            }
        }
    }
}
