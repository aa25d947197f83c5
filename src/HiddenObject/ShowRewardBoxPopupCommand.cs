/*
 * Shows the reward box popup from the given origin, as a mastery box or not, and records the
 * first-star-box funnel step once the popup's coroutine finishes.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using UnityEngine;

namespace Alsanor.Adv5.HiddenObject
{
    public class ShowRewardBoxPopupCommand : ICommandAsync
    {
        private readonly RectTransform origin;
        private readonly bool isMasteryBox;

        public ShowRewardBoxPopupCommand(RectTransform origin, bool isMasteryBox)
        {
            this.origin = origin;
            this.isMasteryBox = isMasteryBox;
        }

        [Inject] public RewardBoxPopupController RewardBoxPopupController { get; set; }

        [Inject] public ITrackingService TrackingService { private get; set; }

        public IEnumerator Execute()
        {
            return RewardBoxPopupController.Show(origin, isMasteryBox).ContinueWith(() =>
            {
                TrackingService.TrackFunnel(FunnelTrackingStep.FirstStarBox, false);
            });
        }
    }
}
