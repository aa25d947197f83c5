// The visiting-friends tutorial in three parts. Home island (Init, from VisitingFriendsTutorialTrigger): the tutorial
// friend's shrub arrives on the island, then the friends list opens with that friend on top to visit. Friend's island
// (InitOnFriendsIsland): gifting is explained and the shrub shop opens. After the shrub is placed
// (InitShrubPlacedSuccessfuly): a last word; TryPlaceShrubCommand marks the tutorial as seen.
using System;
using System.Collections;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Alsanor.Adv5.Island
{
    public class VisitingFriendsTutorialController : SceneController<VisitingFriendsTutorialController, VisitingFriendsTutorialRoot>
    {
        [Inject] public IBackButtonService BackButtonService { private get; set; }
        [Inject] public TutorialStateService TutorialStateService { private get; set; }
        [Inject] public IGameStateService GameStateService { private get; set; }
        [Inject] public IsoItemConfigService IsoItemConfigService { private get; set; }
        [Inject] public IsoItemStateService IsoItemStateService { private get; set; }
        [Inject] public SocialFriendsService SocialFriendsService { private get; set; }
        [Inject] public GridMap GridMap { private get; set; }
        [Inject] public IsoItemViewFactory IsoItemViewFactory { private get; set; }

        private SpeechBubbleViewController speechBubbleController;

        public override IEnumerator Init()
        {
            InjectionFactory.Create<HideHudCommand>().Execute().StartAndCatch();
            InjectionFactory.Create<HideIslandSideUICommand>().Execute();
            ReceiveTutorialShrub();
            Show("tutorial.visit_friends1", OpenFriendsList);
            return base.Init();
        }

        public IEnumerator InitOnFriendsIsland()
        {
            Show("tutorial.visit_friends2", OpenShrubShop);
            return base.Init();
        }

        public IEnumerator InitShrubPlacedSuccessfuly()
        {
            Show("tutorial.visit_friends3", () => { });
            return base.Init();
        }

        private void Show(string textKey, Action next)
        {
            BackButtonService.Disable();
            BackButtonService.IsLocked = true;
            speechBubbleController = InjectionFactory.Create<SpeechBubbleViewController>();
            speechBubbleController.Init(SceneRoot.SpeechBubble);
            SceneRoot.Content.gameObject.SetActive(true);
            speechBubbleController.FadeIn(textKey, SpeechBubbleArrowPosition.None);

            SceneRoot.TouchListener.onClick.RemoveAllListeners();
            SceneRoot.TouchListener.onClick.AddListener(e =>
            {
                SceneRoot.TouchListener.onClick.RemoveAllListeners();
                speechBubbleController.FadeOut();
                BackButtonService.IsLocked = false;
                BackButtonService.Enable();
                SceneLoader.Unload(typeof(VisitingFriendsTutorialRoot));
                next();
            });
        }

        private void ReceiveTutorialShrub()
        {
            var config = IsoItemConfigService.GetConfig(VisitingFriendsTutorialConstants.ShrubIsoItemId);
            // Once: the tutorial starts again after a restart mid-tutorial, the shrub it sent is still there.
            if (config.HasNothing || IsoItemStateService.CurrentIsoItems.Any(item => item.SenderId == SocialUserFactory.GetTutorialNpcSbsId()))
            {
                return;
            }

            var position = GridMap.FindFreeSpace(VisitingFriendsTutorialConstants.DefaultShrubPosition, config.Value.Size, 20);
            if (position.HasNothing)
            {
                return;
            }

            IsoItemState shrub = null;
            GameStateService.Save(() =>
            {
                shrub = IsoItemStateHelper.CreateIsoItemFromConfig(config.Value, position.Value, IsoItemConfigService);
                shrub.Level = 1;
                shrub.ReceivedThisSession = true;
                shrub.SenderId = SocialUserFactory.GetTutorialNpcSbsId();
                IsoItemStateService.Add(shrub);
                GridMap.Place(shrub);
            });
            IsoItemViewFactory.Create(shrub);
        }

        private void OpenFriendsList()
        {
            GameStateService.Save(() => TutorialStateService.SetVisitingFriendsTutorialState(VisitFriendsTutorialState.VisitFriend));
            SocialFriendsService.LoadFriendsForTutorialAsync()
                .ContinueWith(friends => PopupLoader.Load<FriendsListPopupRoot, FriendsListPopupController>(
                    LoadSceneMode.Additive, true, controller => controller.InitForTutorial(friends)))
                .StartAndCatch();
        }

        private void OpenShrubShop()
        {
            GameStateService.Save(() => TutorialStateService.SetVisitingFriendsTutorialState(VisitFriendsTutorialState.PlaceShrub));
            var friendsIslandUIController = SceneLoader.GetLoadedController<FriendsIslandUIController>();
            friendsIslandUIController.Display();
            PopupLoader.Load<ShrubShopPopupRoot, ShrubShopPopupController>(LoadSceneMode.Additive, true,
                controller => controller.Init(friendsIslandUIController.SceneRoot.ShrubShopOpenButton.GetComponent<RectTransform>()));
        }
    }
}
