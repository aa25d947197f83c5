/*
 * Tries to start a scene from the scene browser and yields whether it did. Without enough energy,
 * it opens the out-of-energy popup and yields false. When a discount reminder is due, it loads the
 * discount popup first and yields false if that popup reports an active discount. Otherwise
 * LoadScene spends the energy, flies the energy doober, plays the cost view, shows the loading
 * screen, starts the scene and hides the HUD before yielding true.
 */
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Adventure;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.OutOfEnergy;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = System.Object;

namespace Alsanor.Adv5.SceneBrowser
{
    public class TryLoadSceneCommand : IResultCommandAsync<bool>
    {
        [Inject] public InjectionFactory InjectionFactory { private get; set; }
        [Inject] public IGameStateService GameStateService { private get; set; }
        [Inject] public ITrackingService TrackingService { private get; set; }
        [Inject] public EnergyStateService EnergyStateService { private get; set; }
        [Inject] public AccomplishmentsStateService AccomplishmentsStateService { private get; set; }
        [Inject] public SceneStateService SceneStateService { private get; set; }
        [Inject] public SceneLoader SceneLoader { private get; set; }
        [Inject] public LoadingController LoadingController { private get; set; }
        [Inject] public AudioService AudioService { private get; set; }
        [Inject] public HudController HudController { private get; set; }
        [Inject] public EventSystemService EventSystemService { private get; set; }
        
        /// <summary>
        /// Set once in the constructor: the scene to start, the button the out-of-energy popup
        /// opens from, and the doober's start point and sorting order.
        /// </summary>
        private readonly SceneConfig sceneConfig;
        private readonly RectTransform origin;
        private readonly Vector2 dooberScreenPos;
        private readonly int sortingOrder;
        private readonly EnergyCostViewController energyCostController;

        public TryLoadSceneCommand(SceneConfig sceneConfig, RectTransform origin, Vector2 dooberScreenPos, int sortingOrder, EnergyCostViewController energyCostController)
        {
            this.sceneConfig = sceneConfig;
            this.origin = origin;
            this.dooberScreenPos = dooberScreenPos;
            this.sortingOrder = sortingOrder;
            this.energyCostController = energyCostController;
        }

        public IEnumerator<bool> Execute()
        {
            if (!EnergyStateService.HasEnoughEnergyToPlayScene())
            {
                DisplayOutOfEnergyPopup(origin);
                // Yields false at once so the caller knows no scene is starting.
                return Coroutines.Coroutines.Yield(false);
            }

            if (EnergyStateService.CanTriggerDiscountReminder())
            {
                return ShowEnergyDiscountPopupAndAwait().ContinueWith(discountActive =>
                {
                    if (discountActive)
                        return Coroutines.Coroutines.Yield(false);

                    // Input is turned off here only on the discount path, after the popup returns
                    // and before LoadScene runs.
                    EventSystemService.DisableEventSystem();
                    return LoadScene();
                });
            }

            return LoadScene();
        }

        private IEnumerator<bool> ShowEnergyDiscountPopupAndAwait()
        {
            // The popup scene loads additively over the browser, and its InitAndAwait result
            // becomes the bool checked above.
            return SceneLoader.Load<EnergyDiscountPopupController>(typeof(EnergyDiscountPopupRoot), LoadSceneMode.Additive, true)
                .ContinueWith(controller => controller.InitAndAwait());
        }

        private void DisplayOutOfEnergyPopup(RectTransform button)
        {
            InjectionFactory.Create<OpenOutOfEnergyPopupCommand>(button, TrackingValues.Source.SceneBrowser).Execute();
        }

        private IEnumerator<bool> LoadScene()
        {
            // The hidden object counter and the energy spend go through one Save callback; the
            // counter moves only for hidden object scenes.
            GameStateService.Save(() => {
                if (sceneConfig.IsHiddenObjectScene)
                    AccomplishmentsStateService.IncrementPlayedHoScenesCount();
                EnergyStateService.ConsumeEnergyForScene();
            });
            AudioService.PlaySFX(AudioId.scenebrowser_pay_energy);
            // The same resource drives the doober and the cost label, so both show the same
            // amount.
            var energyResource = EnergyStateService.GetEnergyToPlayScene;
            // The doober flies from the resource at the given screen point and sorting order, with
            // no flourish, and blocks input while it flies.
            var config = new DooberFlyConfig
            {
                Direction = DooberFlyDirection.FromResource,
                Resource = energyResource,
                ScreenPos = dooberScreenPos,
                SortingOrder = sortingOrder,
                ShowFlourish = false,
                BlockInput = true
            };
            energyCostController.SetCost(energyResource.Amount);
            // The loading screen is shown before OnDooberComplete so the scene starts behind it,
            // and the HUD is hidden only after that.
            return InjectionFactory.Create<ResourceDooberFlyCommand>(energyResource.Type, config)
                .Execute()
                .ContinueWith(() => energyCostController.Play())
                .ContinueWith(() => LoadingController.Display(false))
                .ContinueWith(OnDooberComplete)
                .ContinueWith(() => HudController.Hide(false).Await())
                .ContinueWith(() => true);
        }

        private void OnDooberComplete()
        {
            PrepareTracking();

            if (sceneConfig.IsHiddenObjectScene)
                StartHiddenObjectScene();
            else
                InjectionFactory.Create<UpdateAdventureFlowCommand>(sceneConfig).Execute();
        }

        private void PrepareTracking()
        {
            // Both the eor and sor events are prepared with scene_browser as their source.
            var options = new Dictionary<string, object>
            {
                {TrackingKeys.LSource, "scene_browser"}
            };
            TrackingService.Prepare("eor", options);
            TrackingService.Prepare("sor", options);
        }

        private void StartHiddenObjectScene()
        {
            // Scene state is read before the load so it can be passed to the controller's Init
            // once the hidden object scene has loaded in single mode.
            var scene = SceneStateService.GetScene(sceneConfig.SceneId);
            CoroutinesExtension.StartAndCatch(SceneLoader
                .Load<HiddenObjectController>(typeof(HiddenObjectRoot), LoadSceneMode.Single, true)
                .ContinueWith(controller => controller.Init(scene)));
        }
    }
}
