// The iso-item layout tool's interaction: a click on an item selects it and opens the context menu (duplicate,
// delete), dragging an item moves it on the grid, the arrow keys loop the selected item's level and D duplicates it.
// UpdateNeighbours gives connectables the sprite of their connected neighbours, as the island does.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;

namespace Alsanor.Adv5.Tools
{
    public class IsoItemInteractionController
    {
        [Inject]
        public TouchInteractionReceiver TouchInteractionReceiver { get; set; }
        [Inject]
        public IsoItemManager IsoItemManager { get; set; }
        [Inject]
        public IsoItemPreviewRoot View { get; set; }
        [Inject]
        public Camera Camera { get; set; }
        [Inject]
        public InjectionFactory InjectionFactory { get; set; }

        private IsoItemController selected;
        private IsoItemController dragged;

        public void Init()
        {
            TouchInteractionReceiver.OnPointerClickAction += OnClick;
            TouchInteractionReceiver.OnBeginDragAction += OnBeginDrag;
            TouchInteractionReceiver.OnDragAction += OnDrag;
            TouchInteractionReceiver.OnEndDragAction += OnEndDrag;
            View.ChangeLevelAction = ChangeLevel;
            View.DuplicateItemAction = Duplicate;
            View.ContextMenu.OnDupplicate = Duplicate;
            View.ContextMenu.OnDelete = Delete;
        }

        private void OnClick(PointerEventData eventData)
        {
            selected = ItemAt(eventData);
            if (selected == null)
            {
                View.ContextMenu.Hide();
                return;
            }

            View.ContextMenu.ShowAtPosition(eventData.position);
        }

        private void OnBeginDrag(PointerEventData eventData)
        {
            dragged = ItemAt(eventData);
        }

        private void OnDrag(PointerEventData eventData)
        {
            if (dragged != null)
            {
                dragged.MoveTo(Grid.ScreenToGridPosition(eventData.position, Camera));
            }
        }

        private void OnEndDrag(PointerEventData eventData)
        {
            if (dragged != null)
            {
                dragged = null;
                UpdateConnectables();
            }
        }

        private void ChangeLevel(int steps)
        {
            if (Selected() != null)
            {
                selected.LoopUpgradeLevels(steps);
            }
        }

        private void Duplicate()
        {
            if (Selected() == null)
            {
                return;
            }

            selected = selected.Duplicate();
            IsoItemManager.Register(selected);
            UpdateConnectables();
            View.ContextMenu.Hide();
        }

        private void Delete()
        {
            if (Selected() == null)
            {
                return;
            }

            IsoItemManager.Unregister(selected);
            selected.Destroy();
            selected = null;
            UpdateConnectables();
            View.ContextMenu.Hide();
        }

        // A layout load clears the items; a selection from before is gone then.
        private IsoItemController Selected()
        {
            if (selected != null && !IsoItemManager.RegisteredItems.Contains(selected))
            {
                selected = null;
            }

            return selected;
        }

        private IsoItemController ItemAt(PointerEventData eventData)
        {
            return IsoItemManager.GetItemAt(Grid.ScreenToGridPosition(eventData.position, Camera));
        }

        private void UpdateConnectables()
        {
            InjectionFactory.Create<UpdateNeighbours>(IsoItemManager.RegisteredItems.FindAll(item => item.IsConnectable)).Execute();
        }
    }

    public class UpdateNeighbours : ICommand
    {
        [Inject]
        public IsoItemManager IsoItemManager { get; set; }

        private readonly List<IsoItemController> items;

        public UpdateNeighbours(List<IsoItemController> items)
        {
            this.items = items;
        }

        public void Execute()
        {
            foreach (var item in items)
            {
                var mask = 0;
                if (IsoItemManager.HasConnectedNeighbourAt(item, item.IsoOrigin + IntVector.NorthWest)) mask += 1;
                if (IsoItemManager.HasConnectedNeighbourAt(item, item.IsoOrigin + IntVector.NorthEast)) mask += 2;
                if (IsoItemManager.HasConnectedNeighbourAt(item, item.IsoOrigin + IntVector.SouthEast)) mask += 4;
                if (IsoItemManager.HasConnectedNeighbourAt(item, item.IsoOrigin + IntVector.SouthWest)) mask += 8;
                item.SetConnection(mask);
            }
        }
    }
}
