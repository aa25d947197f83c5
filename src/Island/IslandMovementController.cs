/*
 * Routes one drag gesture either to moving the selected iso item or to panning the island camera.
 * OnBeginDrag picks which sub-controller starts the gesture. OnDrag and OnEndDrag then go to the
 * move controller only while its IsMoving returns true, and otherwise to the pan controller. Init
 * must run before any drag or centering call, because both sub-controllers are created there by
 * the injected factory. Both CenterAt overloads pass straight through to the pan controller.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class IslandMovementController : IDisposable, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private PanIslandController panIslandController;
        private MoveIsoItemController moveIsoItemController;

        [Inject] public InjectionFactory InjectionFactory { get; set; }
        [Inject] public IslandSelectionProvider IslandSelectionProvider { get; set; }
        [Inject] public SelectedIsoItemProvider SelectedIsoItemProvider { get; set; }

        public void Init(Bounds bounds, Camera camera)
        {
            panIslandController = InjectionFactory.Create<PanIslandController>(bounds, camera);
            moveIsoItemController = InjectionFactory.Create<MoveIsoItemController>(camera);
        }

        public void Dispose()
        {
            panIslandController.SafeDispose();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            var selectedIsoItem = SelectedIsoItemProvider.SelectedIsoItem;
            // An item is dragged only when all three hold: an item is selected, its config allows
            // moving or it is in placement mode, and the drag starts on it (on its collider or on
            // its grid cells). In every other case the camera pans.
            var isMovingIsoItem = selectedIsoItem != null &&
                                  (selectedIsoItem.Config.Behaviour.CanBeMoved || selectedIsoItem.IsInPlacementMode) &&
                                  IslandSelectionProvider.IsPointOnIsoItem(selectedIsoItem, eventData.position);
            if (isMovingIsoItem)
            {
                moveIsoItemController.OnBeginDrag(eventData);
            }
            else
            {
                panIslandController.OnBeginDrag(eventData);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            // This checks the move controller's state instead of re-testing the pointer, so an
            // item keeps receiving the drag after the pointer leaves it.
            if (moveIsoItemController.IsMoving())
            {
                moveIsoItemController.OnDrag(eventData);
            }
            else
            {
                panIslandController.OnDrag(eventData);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (moveIsoItemController.IsMoving())
            {
                moveIsoItemController.OnEndDrag(eventData);
            }
            else
            {
                panIslandController.OnEndDrag(eventData);
            }
        }

        public YieldInstruction CenterAt(IsoItemState isoItem, float duration = -1)
        {
            return panIslandController.CenterAt(isoItem, duration);
        }

        public YieldInstruction CenterAt(Vector3 target, float duration = -1)
        {
            return panIslandController.CenterAt(target, duration);
        }
    }
}
