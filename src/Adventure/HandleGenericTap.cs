/*
 * Plays the generic button sound when the tap lands on the adventure scene root itself and exactly
 * one item was reported.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Adventure
{
    public class HandleGenericTap : IHandlePointerClick
    {
        [Inject] public AudioService AudioService { set; private get; }

        public bool DoesRespond(Transform item, int itemsCount)
        {
            return item.GetComponent<AdventureSceneRoot>() != null && itemsCount == 1;
        }

        public void Respond(Transform item)
        {
            AudioService.PlaySFX(AudioId.adv_button_generic);
        }
    }
}
