/*
 * Drives the decorations context menu. Display fills the title and flower texts, shows the sell
 * button only for items whose behaviour allows selling, wires close, sell and back handling, then
 * shows the view. Close removes listeners and then deselects the item through a
 * DeselectionCommand; sell opens a sell popup additively. Nothing here refreshes while the menu is
 * open.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class ContextMenuDecorationsViewController : IDisposable, IContextMenuStateController
    {
        [Inject] public InjectionFactory InjectionFactory { get; set; }
        [Inject] public PopupLoader PopupLoader { private get; set; }
        [Inject] public LocalisationService LocalisationService { get; set; }
        [Inject] public IsoItemStateService IsoItemStateService { get; set; }

        private readonly ContextMenuDecorationsView view;
        private IsoItemState isoItem;
        /// <summary>
        /// True only while listeners are attached, so back presses after closing are ignored.
        /// </summary>
        private bool isBackButtonActive;

        public ContextMenuDecorationsViewController(ContextMenuDecorationsView view)
        {
            this.view = view;
        }

        public void Dispose()
        {
            RemoveListeners();
        }

        public void Display(IsoItemState isoItem)
        {
            this.isoItem = isoItem;
            InitTexts();
            InitButtons();
            AddListeners();

            view.gameObject.SetActive(true);
        }

        public void Update()
        {
        }

        public void OnBackButton()
        {
            if (isBackButtonActive)
            {
                OnCloseAction();
            }
        }

        public void Hide()
        {
            view.gameObject.SetActive(false);
            Dispose();
        }

        /// <summary>
        /// The flower amount comes from the current level's config and is read once per Display.
        /// </summary>
        private void InitTexts()
        {
            // Title
            view.TitleText.text = LocalisationService.GetIsoItemName(isoItem.Id);
            // Flowers
            view.FlowersText.text = LocalisationService.GetText("iso.context.flowers",
                "icon_flowers", TextMeshProConstants.FlowersContext.ToFormattedString(),
                "amount", isoItem.CurrentLevelConfig().Flowers);
        }

        /// <summary>
        /// Visibility follows Config.Behaviour.CanBeSold, so a decoration that can't be sold never
        /// shows the sell button.
        /// </summary>
        private void InitButtons()
        {
            // Sell
            view.SellButton.gameObject.SetActive(isoItem.Config.Behaviour.CanBeSold);
        }

        private void AddListeners()
        {
            view.SellButton.onClick.AddListener(OnSellButton);
            view.CloseButton.onClick.AddListener(OnCloseAction);
            isBackButtonActive = true;
        }

        private void RemoveListeners()
        {
            view.RemoveAllButtonListeners();
            isBackButtonActive = false;
        }

        private void OnCloseAction()
        {
            // Removing listeners first keeps later clicks and back presses from reaching this
            // controller during deselection.
            RemoveListeners();
            InjectionFactory.Create<DeselectionCommand>().Execute();
        }

        private void OnSellButton()
        {
            // The sell price is taken from IsoItemStateService when the button is pressed, then
            // passed to the popup with the item and the sell button's RectTransform.
            PopupLoader.Load<SellIsoItemPopupRoot, SellIsoItemPopupController>(LoadSceneMode.Additive, true,
                controller =>
                {
                    return controller.Init(isoItem, IsoItemStateService.GetSellPrice(isoItem), view.SellButton.GetComponent<RectTransform>());
                }, false);
        }
    }
}
