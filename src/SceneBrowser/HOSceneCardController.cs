/*
 * Drives an HO scene card. Init wraps the star bar and each clue slot in its own controller before
 * the base setup. Setup fills the scene numbers and, for unlocked scenes, the star progress.
 * SetupCluesAndAppendUnlockSequence shows clue images and queues found-clue animations onto a
 * sequence owned by the caller. Star and clue state are only written while IsUnlocked holds, and
 * locked cards get a message naming the flowers still needed.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.SceneBrowser
{
    public class HOSceneCardController : SceneCardController
    {
        private HOSceneCard view;

        private SceneBrowserStarBarViewController starBarController;

        private SceneBrowserClueViewController[] clueControllers;

        public HOSceneCardController()
        {
        }

        [Inject]
        public ClueImageService ClueImageService { private get; set; }

        public SceneBrowserClueViewController[] ClueControllers
        {
            get { return clueControllers; }
        }

        public SceneBrowserStarBarView StarBarView
        {
            get { return view.StarBar; }
        }

        [Inject]
        public IsoItemStateService IsoItemStateService { private get; set; }

        private readonly int lockedByFlowersTrigger = Animator.StringToHash("locked_by_flowers");

        public override void Init(SceneBrowserCard baseView, RectTransform leftCardPosition,
            RectTransform rightCardPosition, Action<SceneConfig, Button> onSceneSelected)
        {
            // Throws InvalidCastException unless the card is an HOSceneCard. The clue controllers
            // are created here, so Reset and the clue setup depend on Init having run.
            view = (HOSceneCard) baseView;

            starBarController = new SceneBrowserStarBarViewController(view.StarBar);

            CreateAndInitializeClueController();

            base.Init(baseView, leftCardPosition, rightCardPosition, onSceneSelected);
        }

        public override void Reset()
        {
            // Clears every clue's found state before the shared reset, so a card set up again for
            // another scene starts with no found clues.
            clueControllers.ForEach(controller => controller.Found(false));
            base.Reset();
        }

        private void CreateAndInitializeClueController()
        {
            clueControllers = new SceneBrowserClueViewController[view.Clues.Length];
            for (var clueIndex = 0; clueIndex < view.Clues.Length; clueIndex++) {
                // Each clue view gets its own injected controller, one per slot, in view order.
                clueControllers[clueIndex] =
                    InjectionFactory.Create<SceneBrowserClueViewController>(view.Clues[clueIndex]);
            }
        }

        public override void Setup(SceneConfig sceneConfig)
        {
            // SetupStars reads SceneConfig and IsUnlocked, so it comes after the base setup.
            base.Setup(sceneConfig);
            view.SceneNumber.text = sceneConfig.GetGlobalSceneNumber().ToString();
            view.SceneNumberLocked.text = sceneConfig.GetGlobalSceneNumber().ToString();
            SetupStars();
        }

        public override IEnumerator UnlockSceneCard()
        {
            // The method has no yield, so the stars are refreshed when it is called, not when the
            // returned enumerator is first advanced.
            SetupStars();
            return base.UnlockSceneCard();
        }

        private void SetupStars()
        {
            if (IsUnlocked) {
                starBarController.SetStarsAmount(SceneStateService.GetScene(SceneConfig.SceneId).GetStarsProgress());
            }
        }

        public void SetupCluesAndAppendUnlockSequence(int cluesToShowUnlocking, Sequence clueSequence)
        {
            if (IsUnlocked) {
                // Slots past TotalClues are disabled. For the rest, the first foundClues slots are
                // shown as found.
                var totalClues = SceneConfig.TotalClues;
                var foundClues = SceneStateService.GetScene(SceneConfig.SceneId).Clues;

                for (var clueIndex = 0; clueIndex < clueControllers.Length; clueIndex++) {
                    if (clueIndex >= totalClues) {
                        clueControllers[clueIndex].Disabled();
                        continue;
                    }
                    var clue = ClueImageService.GetClue(SceneConfig.GetSceneNumber(),
                        SceneConstants.CluePrefix + SceneConfig.ClueIds[clueIndex]);
                    clueControllers[clueIndex].ReplaceSprite(clue);
                    clueControllers[clueIndex].Found(clueIndex < foundClues);

                    // Only the last cluesToShowUnlocking found clues animate. With 3 found and 2
                    // to show, indexes 1 and 2 animate, and index 0 appears found without
                    // animation.
                    var isCurrentClueUnlocking = clueIndex < foundClues && clueIndex >= foundClues - cluesToShowUnlocking;
                    if (isCurrentClueUnlocking) {
                        clueControllers[clueIndex].AnimateFound(clueSequence, true);
                    }
                }
            }
        }

        protected override void LockByProgress()
        {
            // The amount is the configured flower requirement minus the flowers currently held, so
            // 10 required and 4 held gives 6.
            var message = LocalisationService.GetText("popup.scene_browser.locked_flowers", "amount",
                SceneConfig.Unlock.Flowers - IsoItemStateService.CurrentIsoItems.GetTotalFlowers(), "icon_flowers",
                TextMeshProConstants.Flowers.ToFormattedString());
            Lock(message, lockedByFlowersTrigger);
        }
    }
}
