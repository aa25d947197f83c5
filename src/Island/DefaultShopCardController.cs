/*
 * Fills a shop card for an item that is bought with coins or diamonds or that comes from a star
 * box, and routes clicks to the matching action. Update stores the config and looks up an owned
 * inventory copy of box items. It then sets the texts, the image, button visibility and the
 * listeners, in that order. The inventory lookup leads to three cases, used both for labels and
 * for clicks: a box item already owned is placed, a box item not owned opens the star box popup,
 * and a regular item is bought.
 */
using System;
using TMPro;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Alsanor.Adv5.Island
{
    public class DefaultShopCardController : ShopCardController
    {
        [Inject] public InjectionFactory InjectionFactory { get; set; }
        [Inject] public LocalisationService LocalisationService { get; set; }
        [Inject] public InventoryStateService InventoryStateService { private get; set; }
        [Inject] public IslandIsometryController IslandIsometryController { get; set; }

        protected IsoItemConfig config;
        protected IsoItemState inventoryItem;

        private DefaultShopCard view { get { return View as DefaultShopCard; } }

        public override void Update(IsoItemConfig config, int index)
        {
            // CleanUp runs before anything is set. The config must be stored before
            // InitInventoryItem, which reads the field rather than the parameter.
            CleanUp();
            this.config = config;
            InitInventoryItem();

            InitText(config);
            InitImage(config);
            InitButtons(config);
            AddListeners();
        }

        /// <summary>
        /// Only box-dropped items are looked up. A null result means none is owned yet, which
        /// switches the card to the star box path.
        /// </summary>
        private void InitInventoryItem()
        {
            if (config.IsDroppedByBox)
            {
                inventoryItem = InventoryStateService.GetItemState(config.Id);
            }
        }

        private void InitText(IsoItemConfig config)
        {
            view.ItemName.text = LocalisationService.GetIsoItemName(config.Id);
            view.FlowerText.text = LocalisationService.GetText("popup.shop.flowers",
                "icon_flowers", TextMeshProConstants.Flowers.ToFormattedString(),
                "amount", config.GetFlowersAddedOnConstruction());

            // Build time is the first level's upgrade duration in seconds. For example, 90 becomes
            // TimeSpan.FromSeconds(90) and then a short localized string, while 0 hides the timer
            // container.
            float buildTime = config.LevelConfigs[0].Upgrade.Duration;
            view.TimerContainer.SetActive(buildTime > 0);
                if (buildTime > 0)
                {
                    TextMeshProUGUI text = view.TimerText;
                    string timeString = LocalisationService.GetText("popup.shop.duration",
                        "duration", LocalisationService.GetShortLocalizedTimeSpan(TimeSpan.FromSeconds(buildTime)),
                        "icon_time", TextMeshProConstants.Time.ToFormattedString());
                    view.TimerText.text = timeString;
                    text.text = timeString;
                }
            
            view.SizeContainer.SetActive(true);
                view.SizeText.text = LocalisationService.GetText("popup.shop.tilesize",
                    "tilesize", config.Size,
                    "icon_size", TextMeshProConstants.Size.ToFormattedString());


            SetupButtonTexts(config);
        }

        /// <summary>
        /// Each case sets only one label. The coin and diamond texts stay untouched for box items
        /// because InitButtons hides their buttons.
        /// </summary>
        void SetupButtonTexts(IsoItemConfig config)
        {
            if (config.IsDroppedByBox)
            {
                if (inventoryItem != null)
                {
                    view.StarBoxText.text = LocalisationService.GetText("popup.shop.boxes_place_button");
                }
                else
                {
                    view.StarBoxText.text = LocalisationService.GetText("popup.shop.starbox.get_from", "icon_masterybox", TextMeshProConstants.MasteryBox.ToFormattedString());
                }
            }
            else
            {
                switch (config.Cost.CurrencyType)
                {
                    case CurrencyType.Coins:
                        view.CoinsText.text = config.Cost.Amount.ToString();
                        break;
                    case CurrencyType.Diamonds:
                        view.DiamondsText.text = config.Cost.Amount.ToString();
                        break;
                }
            }
        }

        /// <summary>
        /// At most one action button is visible: the star box button for box items, otherwise the
        /// button whose currency matches the cost. The highlight toggle applies only to the coins
        /// button.
        /// </summary>
        private void InitButtons(IsoItemConfig config)
        {
            view.CoinsButton.gameObject.SetActive(!config.IsDroppedByBox && config.Cost.CurrencyType == CurrencyType.Coins);
            view.DiamondsButton.gameObject.SetActive(!config.IsDroppedByBox && config.Cost.CurrencyType == CurrencyType.Diamonds);
            view.StarBoxButton.gameObject.SetActive(config.IsDroppedByBox);

            if (config.HighlightBuyButton)
            {
                view.CoinsButton.gameObject.AddButtonHighlight();
            }
            else
            {
                view.CoinsButton.gameObject.RemoveButtonHighlight();
            }
        }

        private void AddListeners()
        {
            view.CoinsButton.onClick.AddListener(HandleButton);
            view.DiamondsButton.onClick.AddListener(HandleButton);
            view.StarBoxButton.onClick.AddListener(HandleButton);

            // The touch listener is optional on the view, so a tap on the card body reuses the
            // button handler only when one is assigned.
            if (view.TouchListener != null)
            {
                view.TouchListener.onClick.AddListener((PointerEventData e) =>
                {
                    HandleButton();
                });
            }
        }

        /// <summary>
        /// Uses the same three-way split as SetupButtonTexts, so the click action matches the label
        /// shown.
        /// </summary>
        void HandleButton()
        {
            if (config.IsDroppedByBox)
            {
                if (inventoryItem != null)
                {
                    OnPlaceInventoryItem();
                }
                else
                {
                    OnOpenStarBoxPopup();
                }
            }
            else
            {
                OnBuyButton();
            }
        }

        private void OnBuyButton()
        {
            InjectionFactory.Create<BuyIsoItemCommand>(config).Execute();
        }

        /// <summary>
        /// The shop closes before the star box popup opens, and that popup is anchored to the star
        /// box button's rect.
        /// </summary>
        private void OnOpenStarBoxPopup()
        {
            InjectionFactory.Create<CloseShopPopupFromShopCardCommand>(config).Execute();
            InjectionFactory.Create<OpenStarBoxPopupCommand>(view.StarBoxButton.GetComponent<RectTransform>(), true).Execute();
        }

        /// <summary>
        /// Placement uses the owned inventory state rather than the config, at the grid cell under
        /// the iso camera's screen centre. The shop closes afterwards.
        /// </summary>
        private void OnPlaceInventoryItem()
        {
            IntVector target = Grid.ScreenCenterToGridPosition(IslandIsometryController.SceneRoot.IsoCamera);
            InjectionFactory.Create<EnterPlacementIsoItemCommand>(inventoryItem, target).Execute();

            InjectionFactory.Create<CloseShopPopupFromShopCardCommand>(config).Execute();
        }
    }
}
