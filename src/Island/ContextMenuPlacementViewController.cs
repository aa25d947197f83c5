/*
 * Drives the placement context menu for a new iso item. Display shows the panel with cancel
 * visible, sets the title, enables confirm through GridMap.CanPlace and wires the buttons. Confirm
 * and cancel both detach listeners first and then run a placement command, and the confirm command
 * receives AddListeners as a callback. Subclasses override OnConfirm to run a different command.
 * CustomiseForFunnel hides cancel and adds a glow to confirm, and RevertFunnelCustomisation undoes
 * both.
 */
using System;
using UnityEngine.Events;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class ContextMenuPlacementViewController : IContextMenuStateController, IDisposable
    {
        [Inject]
        public GridMap GridMap { get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { get; set; }

        [Inject]
        public LocalisationService LocalisationService { get; set; }

        protected readonly ContextMenuPlacementView view;

        protected IsoItemState isoItem;

        bool isBackButtonActive;

        public ContextMenuPlacementViewController(ContextMenuPlacementView view)
        {
            this.view = view;
        }

        public void Display(IsoItemState isoItem)
        {
            this.isoItem = isoItem;
            view.gameObject.SetActive(true);
            // Cancel is shown again on every Display, because CustomiseForFunnel may have hidden
            // it for an earlier item.
            view.CancelButton.gameObject.SetActive(true);
            InitTitleText();
            Update();
            AddListeners();
        }

        public void Hide()
        {
            view.gameObject.SetActive(false);
            Dispose();
        }

        public void CustomiseForFunnel()
        {
            view.CancelButton.gameObject.SetActive(false);
            SpriteEffectFactory.AddButtonHighlight(view.ConfirmButtonGlowImage.gameObject);
        }

        public void RevertFunnelCustomisation()
        {
            view.CancelButton.gameObject.SetActive(true);
            SpriteEffectFactory.RemoveButtonHighlight(view.ConfirmButtonGlowImage.gameObject);
        }

        public void Update()
        {
            // Must be re-run when TempPosition changes; confirm stays disabled while the item's
            // footprint cannot be placed there.
            view.ConfirmButton.interactable = GridMap.CanPlace(isoItem.TempPosition, isoItem.Config.Size, isoItem);
        }

        public void OnBackButton()
        {
            if (isBackButtonActive)
            {
                OnCancel();
            }
        }

        public void Dispose()
        {
            RemoveListeners();
        }

        protected virtual void OnConfirm()
        {
            // After this the buttons and the back key are inactive until something calls
            // AddListeners again.
            RemoveListeners();

            // AddListeners is handed to the command as an Action; it is the only way shown for the
            // buttons to be wired again after the removal above.
            InjectionFactory.Create<ConfirmPlacementIsoItemCommand>(isoItem, new Action(AddListeners)).Execute();
        }

        void OnCancel()
        {
            RemoveListeners();
            InjectionFactory.Create<CancelPlacementIsoItemCommand>(isoItem).Execute();
        }

        void InitTitleText()
        {
            view.TitleText.text = LocalisationService.GetIsoItemName(isoItem.Id);
        }

        protected void AddListeners()
        {
            view.ConfirmButton.onClick.AddListener(OnConfirm);
            view.CancelButton.onClick.AddListener(OnCancel);
            isBackButtonActive = true;
        }

        protected void RemoveListeners()
        {
            view.RemoveAllButtonListeners();
            isBackButtonActive = false;
        }
    }
}
