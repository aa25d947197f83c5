/*
 * Restarts a hidden-object scene from the replay button. Without enough energy it opens the
 * out-of-energy popup. Otherwise it saves the energy cost and the played-scene count, flies an
 * energy doober, destroys the current scene root and reloads the scene from its asset bundle. It
 * then runs the start chain: highscore replay, session restart, loading screen, hiding the HUD,
 * scene preparation, the pre-scene dialogue and tap-to-start. Each step is chained as a coroutine,
 * so every step waits for the one before it.
 */
using System.Collections;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.OutOfEnergy;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.HiddenObject
{
    public class ReplaySceneCommand : ICommandAsync
    {
        /// <summary>
        /// This is only passed to the out-of-energy popup command; the doober starts from the
        /// highscore root's energy sprite instead.
        /// </summary>
        private readonly RectTransform replayButton;

        public ReplaySceneCommand(RectTransform replayButton)
        {
            this.replayButton = replayButton;
        }

        [Inject]
        public HiddenObjectSession Session { get; set; }
        
        [Inject]
        public InjectionFactory InjectionFactory { get; set; }
        
        [Inject]
        public AssetBundleService AssetBundleService { get; set; }
        
        [Inject]
        public AudioService AudioService { get; set; }
        
        [Inject]
        public SceneHighscoreController SceneHighscoreController { get; set; }
        
        [Inject]
        public EnergyStateService EnergyStateService { get; set; }
        
        [Inject]
        public AccomplishmentsStateService AccomplishmentsStateService { private get; set; }
        
        [Inject]
        public LoadingController LoadingController { get; set; }
        
        [Inject]
        public IGameStateService GameStateService { get; set; }

        public IEnumerator Execute()
        {
            // Both branches return an IEnumerator, so callers can always wait on the result. The
            // empty coroutine lets the popup open in the same chained form.
            return EnergyStateService.HasEnoughEnergyToPlayScene() ? StartReplay() : Coroutines.Coroutines.Empty().ContinueWith(() => DisplayOutOfEnergyPopup());
        }

        private void DisplayOutOfEnergyPopup()
        {
            InjectionFactory.Create<OpenOutOfEnergyPopupCommand>(replayButton, TrackingValues.Source.EndRound).Execute();
        }

        private IEnumerator StartReplay()
        {
            return ConsumeEnergy().ContinueWith(() => Replay());
        }
        
        private IEnumerator ConsumeEnergy()
        {
            // Energy use and the played-scene count are changed inside the Save callback, before
            // any animation runs.
            GameStateService.Save(() => {
                EnergyStateService.ConsumeEnergyForScene();
                AccomplishmentsStateService.IncrementPlayedHoScenesCount();
            });
            var resourceWorldPosition = SceneHighscoreController.SceneRoot.ReplayButtonEnergySprite.position;
            // The sprite's world position is converted to screen space through the canvas camera,
            // because the doober config takes a screen position.
            var resourceScreenPosition = RectTransformUtility.WorldToScreenPoint(SceneHighscoreController.SceneRoot.Canvas.worldCamera, resourceWorldPosition);
            AudioService.PlaySFX(AudioId.scenebrowser_pay_energy);
            var dooberFlyConfig = new DooberFlyConfig
            {
                Direction = DooberFlyDirection.FromResource,
                Resource = EnergyStateService.GetEnergyToPlayScene,
                ScreenPos = resourceScreenPosition,
                SortingOrder = SceneHighscoreController.SceneRoot.Canvas.sortingOrder,
                ShowFlourish = false,
                BlockInput = true
            };

            // Returning the fly coroutine makes Replay wait until the doober has finished.
            return InjectionFactory.Create<ResourceDooberFlyCommand>(ResourceType.Energy, dooberFlyConfig).Execute();
        }

        private IEnumerator Replay()
        {
            // remove current scene root
            DestroyCurrentScene();

            // PrepareSceneCommand must come after the reload, because it looks up the new root by
            // name. Session.Start restarts the session with the same scene.
            return ReDownloadScene().ContinueWith(() => SceneHighscoreController.Replay())
                .OnComplete(() => Session.Start(Session.Scene))
                .ContinueWith(() => LoadingController.Display())
                .ContinueWith(() => InjectionFactory.Create<HideHudCommand>().Execute())
                .ContinueWith(() => InjectionFactory.Create<PrepareSceneCommand>().Execute())
                .ContinueWith(() => InjectionFactory.Create<Dialogues.ShowDialogueBeforeHOCommand>().Execute())
                .ContinueWith(() => InjectionFactory.Create<TapToStartSceneCommand>().Execute())
                .ContinueWith(() => LoadingController.Hide());
        }
        
        private void DestroyCurrentScene()
        {
            var currentSceneRoot = GameObject.Find(AssetBundleConstants.SceneRootName);
            // Object.Destroy only takes effect at the end of the frame, so the old root is renamed
            // and deactivated first. GameObject.Find skips inactive objects, so later lookups find
            // only the newly loaded root.
            currentSceneRoot.name = $"{AssetBundleConstants.SceneRootName}_WillBeDestroyed";
            currentSceneRoot.SetActive(false);
            Object.Destroy(currentSceneRoot);
        }

        private IEnumerator ReDownloadScene()
        {
            var config = Session.Scene.Config;
            var assetBundleName = config.SceneAssetBundleName();
            return AssetBundleService.LoadScene(assetBundleName, config.SceneId, true);
        }
    }
}
