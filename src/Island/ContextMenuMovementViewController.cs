/*
 * Shows the move context menu for an iso item being repositioned. Display stores the item, sets
 * the title, sets whether confirm is enabled and then wires the buttons. Update has to be called
 * again whenever the item's temporary position changes, so that confirm keeps matching
 * GridMap.CanPlace. Confirm and cancel each run an injected command for the item. Cancel and Hide
 * both clear the button listeners, and the back button only acts while listeners are attached.
 */
using System;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class ContextMenuMovementViewController : IContextMenuStateController, IDisposable
    {
        [Inject]
        public GridMap GridMap { get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { get; set; }

        [Inject]
        public LocalisationService LocalisationService { get; set; }

        readonly ContextMenuMovementView view;
        IsoItemState isoItem;
        /// <summary>
        /// True only between AddListeners and RemoveListeners, so back presses are ignored once the
        /// menu is cancelled or hidden.
        /// </summary>
        bool isBackButtonActive;

        public ContextMenuMovementViewController(ContextMenuMovementView view)
        {
            this.view = view;
        }

        public void Display(IsoItemState isoItem)
        {
            this.isoItem = isoItem;
            view.gameObject.SetActive(true);
            view.TitleText.text = LocalisationService.GetIsoItemName(isoItem.Id);
            Update();
            AddListeners();
        }

        public void Hide()
        {
            view.gameObject.SetActive(false);
            Dispose();
        }

        public void Update()
        {
            // Confirm is enabled only when the item's config size fits at its TempPosition; the
            // item itself is passed to the check along with position and size.
            view.ConfirmButton.interactable = GridMap.CanPlace(isoItem.TempPosition, isoItem.Config.Size, isoItem);
        }

        public void OnBackButton()
        {
            if(isBackButtonActive)
            {
                OnCancelAction();
            }
        }

        public void Dispose()
        {
            RemoveListeners();
        }

        void AddListeners()
        {
            view.ConfirmButton.onClick.AddListener(OnConfirmButton);
            view.CancelButton.onClick.AddListener(OnCancelAction);
            isBackButtonActive = true;
        }

        void RemoveListeners()
        {
            view.RemoveAllButtonListeners();
            isBackButtonActive = false;
        }

        void OnConfirmButton()
        {
            InjectionFactory.Create<ConfirmMovementIsoItemCommand>(isoItem).Execute();
        }

        void OnCancelAction()
        {
            // Listeners come off before the cancel command runs, so a second click or back press
            // during the command does nothing.
            RemoveListeners();
            InjectionFactory.Create<CancelMovementIsoItemCommand>(isoItem).Execute();
        }
    }
}
