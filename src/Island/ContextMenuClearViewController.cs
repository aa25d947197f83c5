/*
 * Base for the clear menus: subclasses choose whether clearing needs two taps, supply the body
 * text and perform the clear. With double confirmation, the first Clear tap sets an animator bool
 * to show a confirm step and a second tap clears; Cancel or back first leaves that step and only
 * then closes. Without it, Clear clears at once and Cancel closes. Closing removes listeners,
 * resets the animator bool and runs a DeselectionCommand.
 */
using System;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public abstract class ContextMenuClearViewController : IDisposable, IContextMenuStateController
    {
        [Inject] public InjectionFactory InjectionFactory { protected get; set; }
        [Inject] public LocalisationService LocalisationService { protected get; set; }

        protected readonly ContextMenuClearView View;
        protected IsoItemState IsoItem;
        /// <summary>
        /// Set on each Display by the subclass: Obstacles pass true and Shrubs pass false.
        /// </summary>
        private bool doubleConfirmation;

        /// <summary>
        /// The parameter hash is computed once and shared, so SetBool avoids a string lookup on
        /// each call.
        /// </summary>
        private readonly static int ConfirmActiveParameter = Animator.StringToHash("IsConfirmActive");
        /// <summary>
        /// Tracks whether the confirm step is open; Display resets it to false for each new item.
        /// </summary>
        private bool isConfirmActive;
        private bool isBackButtonActive;

        protected ContextMenuClearViewController(ContextMenuClearView view)
        {
            View = view;
        }

        public abstract void Display(IsoItemState isoItem);
        protected abstract void InitBodyText();
        protected abstract void ClearIsoItem();

        protected void Display(IsoItemState isoItem, bool doubleConfirmation)
        {
            IsoItem = isoItem;
            this.doubleConfirmation = doubleConfirmation;
            View.CoinsIcon.SetActive(doubleConfirmation);
            View.gameObject.SetActive(true);
            isConfirmActive = false;
            InitTexts();
            AddListeners();
        }

        public void Hide()
        {
            View.gameObject.SetActive(false);
            Dispose();
        }

        public void Update()
        {
        }

        public void OnBackButton()
        {
            if (isBackButtonActive)
            {
                OnCancelAction();
            }
        }

        public void Dispose()
        {
            RemoveListeners();
        }

        private void InitTexts()
        {
            View.TitleText.text = LocalisationService.GetIsoItemName(IsoItem.Id);
            View.ClearButtonText.text = LocalisationService.GetText("iso.context.obstacle_clear_button");
            // The cost amount is shown as a plain number; the coins icon beside it is visible only
            // with double confirmation.
            View.CoinsText.text = IsoItem.Config.Cost.Amount.ToString();

            InitBodyText();
        }

        private void AddListeners()
        {
            View.ClearButton.onClick.AddListener(OnConfirmAction);
            View.CloseButton.onClick.AddListener(OnCancelAction);

            isBackButtonActive = true;
        }

        private void RemoveListeners()
        {
            View.RemoveAllButtonListeners();
            isBackButtonActive = false;
        }

        private void OnConfirmAction()
        {
            // With doubleConfirmation true, the first tap sets isConfirmActive and shows the step,
            // and the second tap clears; with false, the first tap clears.
            if (doubleConfirmation && !isConfirmActive)
            {
                isConfirmActive = true;
                ShowClearingUI();
            }
            else
            {
                ClearIsoItem();
            }
        }

        private void OnCancelAction()
        {
            // Closes unless the confirm step is open. With doubleConfirmation false,
            // isConfirmActive never becomes true, so Cancel always closes.
            if (!doubleConfirmation || !isConfirmActive)
            {
                Close();
            }
            else
            {
                isConfirmActive = false;
                HideClearingUI();
            }
        }

        private void Close()
        {
            RemoveListeners();
            View.ClearAnimator.SetBool(ConfirmActiveParameter , false);
            InjectionFactory.Create<DeselectionCommand>().Execute();
        }

        private void ShowClearingUI()
        {
            View.ClearAnimator.SetBool(ConfirmActiveParameter, true);
        }

        private void HideClearingUI()
        {
            View.ClearAnimator.SetBool(ConfirmActiveParameter, false);
        }
    }
}
