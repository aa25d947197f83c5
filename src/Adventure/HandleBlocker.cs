/*
 * Tap handler for blocker scene items. It responds when the tapped transform's SceneItem is valid
 * and maps to a BlockerComponent. A blocker with a requirement only shows a line picked from the
 * currently collected pickups. A blocker without one is completed at once and plays the
 * manipulation sound.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Adventure
{
    public class HandleBlocker : IHandlePointerClick
    {
        [Inject] public InjectionFactory InjectionFactory { get; set; }
        [Inject] public AdventureSceneController AdventureSceneController { get; set; }
        [Inject] public SlotsController SlotsController { get; set; }
        [Inject] public AudioService AudioService { private get; set; }

        public bool DoesRespond(Transform item, int itemsCount)
        {
            // GetComponentInParent checks the tapped transform itself first, then its ancestors.
            var sceneItem = item.GetComponentInParent<SceneItem>();

            return AdventureSceneController.IsValidSceneItem(sceneItem) &&
                   AdventureSceneController.SceneLookup[sceneItem] is BlockerComponent;
        }

        public void Respond(Transform item)
        {
            var sceneItem = item.GetComponentInParent<SceneItem>();
            var blockerComponent = (BlockerComponent)AdventureSceneController.SceneLookup[sceneItem];

            // A requirement with no requirement line makes the tap have no visible effect.
            if (blockerComponent.HasRequirement())
            {
                if (blockerComponent.HasRequirementLine())
                {
                    InjectionFactory.Create<DisplayLineCommand>(blockerComponent.GetBlockerLineForCollectedPickups(SlotsController.GetCollectedPickups())).Execute();
                }
            }
            else
            {
                InjectionFactory.Create<CompleteInteractableCommand>(blockerComponent).Execute();
                AudioService.PlaySFX(AudioId.adv_manipulate_scene);
            }
        }
    }
}
