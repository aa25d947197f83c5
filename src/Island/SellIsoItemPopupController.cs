/*
 * Confirmation popup for selling an island item. Init stores the item and fills the text with the
 * item name, coin sell price and flowers of its current level. It then wires the buttons, hides
 * tooltips and context menus, blurs the isometric camera, and displays from the origin before the
 * base init. Cancel hides the popup and reopens the item's context menu. Sell deselects, sells the
 * selected item and shows tooltips again. Both paths hide through the override that unblurs first.
 */
using System.Collections;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class SellIsoItemPopupController : PopupSceneController<SellIsoItemPopupController, SellIsoItemPopupRoot>
    {
        private IsoItemState isoItem;
        [Inject]
        public SelectedIsoItemProvider SelectedIsoItemProvider { get; set; }

        [Inject]
        public IslandContextMenuController IslandContextMenuController { get; set; }

        [Inject]
        public BlurController BlurController { private get; set; }

        [Inject]
        public IslandTooltipsController IslandTooltipsController { private get; set; }

        public IEnumerator Init(IsoItemState isoItem, CostConfig sellPrice, RectTransform origin)
        {
            this.isoItem = isoItem;
            InitTexts(isoItem.Id, sellPrice);

            AddListeners();
            IslandTooltipsController.Hide();
            IslandContextMenuController.HideAll();
            BlurController.Blur(BlurCamera.Isometry, GetType());

            return Display(origin).ContinueWith(() => base.Init());
        }

        private void InitTexts(string itemId, CostConfig sellPrice)
        {
            SceneRoot.TitleText.text = LocalisationService.GetText("popup.decoration.sell.title");
            // The flowers amount comes from the item's current level config and is shown next to
            // the coin price.
            SceneRoot.BodyText.text = LocalisationService.GetText("popup.decoration.sell.body",
                                                                    "item", LocalisationService.GetIsoItemName(itemId),
                                                                    "amount", sellPrice.Amount,
                                                                    "icon_coins", TextMeshProConstants.Coins.ToFormattedString(),
                                                                    "icon_flowers", TextMeshProConstants.Flowers.ToFormattedString(),
                                                                    "flowersamount", isoItem.CurrentLevelConfig().Flowers);
            SceneRoot.SellButtonText.text = LocalisationService.GetText("popup.decoration.sell.sell_button");
        }

        protected override void AddListeners()
        {
            SceneRoot.CancelButton.onClick.AddListener(OnCloseAction);
            SceneRoot.BlockingBackground.onClick.AddListener(eventData => OnCloseAction());
            SceneRoot.SellButton.onClick.AddListener(OnSellButton);
            base.AddListeners();
        }

        protected override void OnCloseAction()
        {
            Hide();
            IslandContextMenuController.Display(isoItem);
        }

        private void OnSellButton()
        {
            // The selection is read before the deselection command runs. The item sold is the
            // current selection, not the stored isoItem.
            var sellItem = SelectedIsoItemProvider.SelectedIsoItem;
            InjectionFactory.Create<DeselectionCommand>().Execute();
            InjectionFactory.Create<SellIsoItemCommand>(sellItem).Execute();
            IslandTooltipsController.Display();
            Hide();
        }

        /// <summary>
        /// Both close paths call this, so the blur set in Init is lifted whichever way the popup
        /// closes.
        /// </summary>
        protected override void Hide()
        {
            BlurController.Unblur();
            base.Hide();
        }
    }
}
