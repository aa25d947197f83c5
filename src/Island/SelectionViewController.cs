/*
 * Drives the overlay shown under a selected item: a grid of tiles sized to the item, movement
 * arrows, a shadow and a tutorial highlight. Select picks the grid for the item's size and
 * positions the overlay. SetValid, LiftUp, SetDown and SetGridAndArrowsVisible then act on that
 * grid through selectionSizeIndex, so Select must run first. SelectEmptyTileForTutorial updates
 * neither selectionSizeIndex nor isoItem. The arrow and tutorial tweens are kept in fields so that
 * Deselect can stop them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class SelectionViewController
    {
        private SelectionView view;
        private IsoItemState isoItem;
        /// <summary>
        /// Index into view.BuildingSizes: size 1 maps to 0. Sizes larger than the array throw when
        /// the grid is read.
        /// </summary>
        private int selectionSizeIndex;
        private Sequence arrowsAnimationSequence;
        private Sequence tutorialTileSequence;

        public void Init(SelectionView view)
        {
            this.view = view;
            this.view.gameObject.SetActive(false);
        }
        
        public void Select(IsoItemState isoItem)
        {
            this.isoItem = isoItem;
            selectionSizeIndex = isoItem.Config.Size - 1;
            view.gameObject.SetActive(true);
            view.transform.position = TopPosition(isoItem.Origin, isoItem.Config.Size);
            SetBuildingSize(isoItem.Config.Size);
        }

        public void SelectEmptyTileForTutorial(IntVector gridPoint, int size, int sortingOrder, Color color)
        {
            // Only the first tile renderer is colored and pulsed, and the arrows of every grid are
            // hidden.
            var gridSize = view.BuildingSizes[size - 1];
            view.gameObject.SetActive(true);
            view.transform.position = TopPosition(gridPoint, size);
            for (var i = 0; i < view.BuildingSizes.Length; i++)
            {
                var s = view.BuildingSizes[i];
                s.gameObject.SetActive(i + 1 == size);
                s.transform.localPosition = Vector3.zero;
                s.ArrowContainer.gameObject.SetActive(false);
            }

            var renderer = gridSize.TileRenderers[0];
            renderer.material.color = color;
            tutorialTileSequence = DOTween.Sequence();
            // The tile fades to full alpha over 1 s and back to half over 1 s, looping without end
            // (-1) until Deselect kills it.
            tutorialTileSequence.Append(renderer.material.DOFade(1f, 1f).SetEase(Ease.InSine));
            tutorialTileSequence.Append(renderer.material.DOFade(0.5f, 1f).SetEase(Ease.OutSine));
            tutorialTileSequence.SetLoops(-1);
            Coroutines.Coroutines.Start(tutorialTileSequence.Await());
            renderer.sortingOrder = sortingOrder;
        }
        
        public void Deselect()
        {
            tutorialTileSequence.SafeKill();
            view.gameObject.SetActive(false);
            ResetArrows();
        }

        public void UpdatePosition(IntVector position, int size)
        {
            view.transform.position = TopPosition(position, size);
        }

        public void SetGridAndArrowsVisible(bool visible)
        {
            var gridSize = view.BuildingSizes[selectionSizeIndex];
            var renderers = gridSize.TileRenderers;
            foreach (var t in renderers)
            {
                t.enabled = visible;
            }
            gridSize.ArrowContainer.gameObject.SetActive(visible);
        }

        public void SetValid(List<bool> validatedPositions, int sortingOrder)
        {
            var gridSize = view.BuildingSizes[selectionSizeIndex];
            SetSortingOrder(validatedPositions, sortingOrder);
            // Entry i of validatedPositions colors tile renderer i, so the list must not be longer
            // than TileRenderers.
            for (var i = 0; i < validatedPositions.Count; i++)
            {
                var renderer = gridSize.TileRenderers[i];
                var validPosition = validatedPositions[i];
                // Valid tiles of obstacles, and of shrubs not in placement mode, use
                // ValidObstacleColor. All other valid tiles use ValidColor, and invalid tiles
                // always use InvalidColor.
                var validColor = isoItem.Config.Category != IsoItemCategory.Obstacle && 
                                 (isoItem.Config.Category != IsoItemCategory.Shrub || 
                                  isoItem.IsInPlacementMode) ? view.ValidColor : view.ValidObstacleColor;
                renderer.material.color = !validPosition ? view.InvalidColor : validColor;
            }
        }

        public void LiftUp()
        {
            var gridSize = view.BuildingSizes[selectionSizeIndex];
            // The grid rises 30 local units over 0.3 s. SetDown snaps it back to zero with no
            // tween.
            gridSize.Container.DOLocalMove(new Vector3(0f, 30f, 0f), 0.3f, false);
            // A single-cell grid gets a stronger punch (0.2) than larger grids (0.07).
            var punchModifier = selectionSizeIndex != 0 ? 0.07f : 0.2f;
            gridSize.Container.transform.DOPunchScale(Vector3.one * punchModifier, 0.2f, 2, 0.4f);
            AnimateArrows();
        }

        public void SetDown()
        {
            var gridSize = view.BuildingSizes[selectionSizeIndex];
            gridSize.Container.localPosition = Vector3.zero;
        }
        
        private void AnimateArrows()
        {
            var arrows = view.BuildingSizes[selectionSizeIndex].ArrowContainer;
            
            arrowsAnimationSequence = DOTween.Sequence();
            // The arrows scale to 1.2 and back, yoyo, without end. ResetArrows kills this tween
            // and restores scale 1.
            arrowsAnimationSequence.Append(arrows.DOScale(1.2f, 0.7f).SetEase(Ease.InOutSine)).SetLoops(-1, LoopType.Yoyo);
        }

        private void SetSortingOrder(List<bool> validatedPositions, int sortingOrder)
        {
            var gridSize = view.BuildingSizes[selectionSizeIndex];
            // A single false entry makes the placement invalid. Invalid grids are raised by
            // SelectionInvalidOffset and valid ones lowered by SelectionValidOffset. The shadow is
            // then offset from that result.
            var canPlaceBuilding = validatedPositions.Count(value => !value) == 0;
            sortingOrder = !canPlaceBuilding ? sortingOrder + IsoItemSortingOrder.SelectionInvalidOffset :
                sortingOrder - IsoItemSortingOrder.SelectionValidOffset;
            foreach (var t in gridSize.TileRenderers)
            {
                t.sortingOrder = sortingOrder;
            }
            foreach (var t in gridSize.ArrowRenderers)
            {
                t.sortingOrder = sortingOrder;
            }
            gridSize.Shadow.sortingOrder = sortingOrder + IsoItemSortingOrder.SelectionShadowOffset;
        }

        private Vector3 TopPosition(IntVector position, int size)
        {
            // The position is shifted by half the size using integer division. For example, size 3
            // at (4,4) gives (5,5), and size 2 at (4,4) also gives (5,5).
            var fixedPosition = position + new IntVector(size / 2, size / 2);
            return Grid.GridToWorldPosition(fixedPosition);
        }

        private void SetBuildingSize(int size)
        {
            for (var i = 0; i < view.BuildingSizes.Length; i++)
            {
                var gridSize = view.BuildingSizes[i];
                gridSize.gameObject.SetActive(i + 1 == size);
                gridSize.transform.localPosition = Vector3.zero;
                // Arrows are shown for buildings, decorations and shrubs in placement mode.
                gridSize.ArrowContainer.gameObject.SetActive(isoItem.Config.Category == IsoItemCategory.Building ||
                                                             isoItem.Config.Category == IsoItemCategory.Decoration || 
                                                             (isoItem.Config.Category == IsoItemCategory.Shrub &&
                                                              isoItem.IsInPlacementMode));
            }
        }

        private void ResetArrows()
        {
            arrowsAnimationSequence.SafeKill();
            view.BuildingSizes[selectionSizeIndex].ArrowContainer.localScale = Vector3.one;
        }
    }
}
