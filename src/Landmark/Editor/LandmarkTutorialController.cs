/*
 * Runs a one-time tutorial that points the player at the landmark iso item whose config id is
 * "50". Init locks the back button, finds the item and its view, hides the HUD and side UI, zooms,
 * and starts a coroutine that pans to the item and then calls StartTutorial. StartTutorial reveals
 * the speech bubble and highlight and waits for a click. On the first click, FinalizeTutorial
 * saves the seen flag, undoes the highlight and back-button lock, unloads this scene and opens the
 * landmark popup for the same item. Init returns base.Init() at once and does not wait for the
 * pan.
 */
using System.Collections;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Alsanor.Adv5.Landmark
{
    /// <summary>
    /// Scene controller bound to LandmarkTutorialRoot, whose fields it reads through SceneRoot.
    /// </summary>
    public class LandmarkTutorialController : SceneController<LandmarkTutorialController, LandmarkTutorialRoot>
    {
        private const float ZoomNormalised = 0.5f;
        private const float PanSpeed = 1.5f;

        private const string LandmarkIsoItemId = "50";

        private SpeechBubbleViewController speechBubbleController;
        private IsoItemState isoItem;
        private IsoItemView isoItemView;

        [Inject]
        public IsoItemStateService IsoItemStateService { private get; set; }

        [Inject]
        public IsoItemViewControllerService IsoItemViewControllerService { private get; set; }

        [Inject]
        public IBackButtonService BackButtonService { private get; set; }

        [Inject]
        public TutorialStateService TutorialStateService { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        [Inject]
        public IslandIsometryController IslandIsometryController { private get; set; }

        [Inject]
        public IslandMovementController IslandMovementController { private get; set; }

        public override IEnumerator Init()
        {
            speechBubbleController = InjectionFactory.Create<SpeechBubbleViewController>();
            speechBubbleController.Init(SceneRoot.speechbubble);
            DisableBackButton();

            // First() throws if no current iso item carries this config id, so the landmark must
            // already exist when the tutorial scene loads.
            isoItem = IsoItemStateService.CurrentIsoItems.FindWithConfigId(LandmarkIsoItemId).First();
            isoItemView = IsoItemViewControllerService.GetViewController(isoItem)
                                                      .View;

            // Isoitem should be rendered above the tutorial canvas
            isoItemView.Item.sortingOrder = SceneRoot.Canvas.sortingOrder + 1;

            InjectionFactory.Create<HideHudCommand>().Execute();
            InjectionFactory.Create<HideIslandSideUICommand>().Execute();
            // Zoom and the later pan share PanSpeed, so both camera moves run at the same speed.
            IslandIsometryController.Zoom(ZoomNormalised, PanSpeed);

            // CenterAt is wrapped so its completion can be chained; StartTutorial runs only after
            // the pan has finished.
            Coroutines.Coroutines.Start(((IEnumerator)Coroutines.Coroutines.Yield(IslandMovementController.CenterAt(isoItem, PanSpeed)))
                               .ContinueWith(StartTutorial));

            return base.Init();
        }

        private void StartTutorial()
        {
            // The content stays hidden until the camera has settled, so the bubble never appears
            // over a moving scene.
            SceneRoot.content.gameObject.SetActive(true);
            speechBubbleController.FadeIn( "tutorial.landmark_intro_01", SpeechBubbleArrowPosition.BottomLeft);

            SpriteEffectFactory.AddButtonHighlight(isoItemView.Item.gameObject);

            // The touch listener reacts to a click anywhere. FinalizeTutorial removes all its
            // listeners, so only the first click finishes the tutorial.
            SceneRoot.TouchListener.onClick.AddListener(e => { FinalizeTutorial(); });
        }

        private void FinalizeTutorial()
        {
            // The seen flag is set inside the Save callback so that the change is persisted.
            GameStateService.Save(() => TutorialStateService.SetHasSeenLandmarkTutorial());

            SceneRoot.TouchListener.onClick.RemoveAllListeners();

            SpriteEffectFactory.RemoveButtonHighlight(isoItemView.Item.gameObject);
            EnableBackButton();
            // The tutorial scene is unloaded before the popup loads. The popup's Init gets only
            // the iso item, so its origin stays null.
            SceneLoader.Unload(typeof(LandmarkTutorialRoot));

            PopupLoader.Load<LandmarkPopupRoot, LandmarkPopupController>(LoadSceneMode.Additive,
                                                                         true,
                                                                         landmarkController =>
                                                                             landmarkController.Init(isoItem),
                                                                         false);
        }

        /// <summary>
        /// Disables the back button and also locks it for as long as the tutorial runs;
        /// EnableBackButton undoes both.
        /// </summary>
        private void DisableBackButton()
        {
            BackButtonService.Disable(false);
            BackButtonService.IsLocked = true;
        }

        private void EnableBackButton()
        {
            // The lock is cleared before Enable is called, the reverse of the order in
            // DisableBackButton.
            BackButtonService.IsLocked = false;
            BackButtonService.Enable();
        }
    }
}
