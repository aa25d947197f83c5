/*
 * Async command that flies a doober between a HUD resource icon and a screen point. Execute chains
 * these steps: look up the HUD controller for the resource, pause its updates, refresh the display
 * before a flight away from the icon, and run the effect through DooberUIController. It then
 * refreshes the display after a flight toward the icon, and finally resumes updates unless a
 * constructor turned that off. The controller field is only assigned inside the chain, so every
 * helper that reads it must run after the first step.
 */
using Alsanor.Adv5.Hud;
using Alsanor.Coroutines;
using System.Collections;
using System;
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public class ResourceDooberFlyCommand : ICommandAsync
    {
        [Inject] public HudViewControllerService HudViewControllerService { get; set; }
        [Inject] public DooberUIController DooberUIController { get; set; }

        private readonly DooberFlyConfig config;
        private readonly ResourceType resourceType;
        private readonly Sprite dooberSprite;

        private IHudViewController controller;
        private bool shouldUpdateHudController;

        public ResourceDooberFlyCommand(ResourceType resourceType, DooberFlyConfig config)
        {
            this.resourceType = resourceType;
            this.config = config;
            // Updates resume after the flight by default. The third constructor can turn this off.
            this.shouldUpdateHudController = true;
        }

        public ResourceDooberFlyCommand(ResourceType resourceType, DooberFlyConfig config, Sprite overrideSprite)
            : this(resourceType, config)
        {
            this.dooberSprite = overrideSprite;
        }

        public ResourceDooberFlyCommand(ResourceType resourceType, DooberFlyConfig config, bool shouldUpdateHudController)
            : this(resourceType, config)
        {
            this.shouldUpdateHudController = shouldUpdateHudController;
        }

        public IEnumerator Execute()
        {
            // Each step is wrapped in a lambda, so positions and the flash action are read only
            // after the controller lookup has run.
            return Coroutines.Coroutines.Empty()
                .ContinueWith(() => controller = HudViewControllerService.GetController(resourceType))
                .ContinueWith(() => { controller.PreventUpdate(); })
                .ContinueWith(() => ForceUpdateIfFlyingFromResource())
                .ContinueWith(() => DooberUIController.SpawnAndPlayDooberEffect(
                        GetFromScreenPos(), // fromScreen,
                        GetToScreenPos(), // toScreen,
                        config, // config
                        GetFlashingResourceAction(),
                        dooberSprite // overrideSprite
                    ))
                .ContinueWith(() => ForceUpdateIfFlyingToResource())
                .ContinueWith(() => TryEnablingControllerUpdate());

        }

        void TryEnablingControllerUpdate() {
            // When this is false, the controller stays paused after PreventUpdate.
            if (shouldUpdateHudController) {
                controller.ContinueUpdate();
            }
        }

        void ForceUpdateIfFlyingToResource()
        {
            if (config.Direction == DooberFlyDirection.ToResource)
            {
                // Either pushes the doober's own amount to the controller or calls the overload
                // that takes no amount.
                if (config.UseDooberResourceAmount)
                {
                    controller.ForceUpdateResource(config.Resource.Amount);
                }
                else
                {
                    controller.ForceUpdateResource();
                }
            }
        }

        void ForceUpdateIfFlyingFromResource()
        {
            if (config.Direction == DooberFlyDirection.FromResource)
            {
                controller.ForceUpdateResource();
            }
        }

        Vector2 GetFromScreenPos()
        {
            // A flight from the resource starts at the icon. Otherwise it starts at
            // config.ScreenPos, so a direction that is neither value uses ScreenPos for both ends.
            return config.Direction == DooberFlyDirection.FromResource
                ? controller.IconScreenPosition()
                : config.ScreenPos;
        }

        Vector2 GetToScreenPos()
        {
            return config.Direction == DooberFlyDirection.ToResource
                ? controller.IconScreenPosition()
                : config.ScreenPos;
        }

        Action<ResourceType, bool> GetFlashingResourceAction()
        {
            if (config.Direction == DooberFlyDirection.ToResource)
            {
                // The resource type argument is ignored, and the flag flashes this command's
                // controller icon. Only flights toward the resource get a flash callback.
                return (resourceType, flashingActive) => controller.FlashIcon(flashingActive);
            }
            else
            {
                return null;
            }
        }
    }
}
