// The shrub shop: a card per shrub config; choosing one that is left today (while this friend has no shrub of ours)
// closes the shop and puts the shrub in placement on the friend's island, where confirming it runs TryPlaceShrubCommand.
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class ShrubShopPopupController : PopupSceneController<ShrubShopPopupController, ShrubShopPopupRoot>
    {
        [Inject] public IsoItemConfigService IsoItemConfigService { private get; set; }
        [Inject] public VisitFriendsStateService VisitFriendsStateService { private get; set; }
        [Inject] public HudController HudController { private get; set; }
        [Inject] public IslandIsometryController IslandIsometryController { private get; set; }

        private readonly List<ShrubShopCard> cards = new List<ShrubShopCard>();

        public IEnumerator Init(RectTransform origin)
        {
            InjectionFactory.Create<HideIslandSideUICommand>().Execute();

            SceneRoot.Title.text = LocalisationService.GetText("visit_friends.shrub_shop.title");
            SceneRoot.CardTemplate.gameObject.SetActive(false);
            CreateCards();
            AddListeners(SceneRoot.CloseButton);

            // Its HUD shows once the popup is in, after the friend's island has hidden the HUD.
            return base.Init().ContinueWith(() => Display(origin)).ContinueWith(() => HudController.Display(HudGroupType.ShrubShopPopup).Await());
        }

        protected override void OnCloseAction()
        {
            Close();
            InjectionFactory.Create<ShowIslandSideUICommand>().Execute();
        }

        private void Close()
        {
            HudController.DisplayPrevious();
            Hide();
        }

        private void CreateCards()
        {
            cards.ForEach(card => Object.Destroy(card.gameObject));
            cards.Clear();

            bool canPlace = VisitFriendsStateService.CanPlaceForFriend();
            foreach (var config in IsoItemConfigService.GetConfigsByCategory(IsoItemCategory.Shrub))
            {
                var card = Object.Instantiate(SceneRoot.CardTemplate, SceneRoot.CardContainer);
                card.gameObject.SetActive(true);
                int available = VisitFriendsStateService.GetAvailableShrubsByConfig(config);
                card.Name.text = LocalisationService.GetIsoItemName(config.Id);
                card.Price.text = config.Cost.Amount.ToString();
                card.Available.text = LocalisationService.GetText("visit_friends.shrub_shop.available", "amount", available);
                card.BuyButton.interactable = canPlace && available > 0;
                var shrub = config;
                card.BuyButton.onClick.AddListener(() => OnShrubChosen(shrub));
                cards.Add(card);
            }
        }

        private void OnShrubChosen(IsoItemConfig config)
        {
            if (!isBackButtonActive)
            {
                return;
            }

            Close();
            IntVector target = Grid.ScreenCenterToGridPosition(IslandIsometryController.SceneRoot.IsoCamera);
            InjectionFactory.Create<EnterPlacementIsoItemCommand>(config, target).Execute();
        }
    }
}
