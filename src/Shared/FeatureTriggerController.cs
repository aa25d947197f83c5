/*
 * Runs at most one feature, such as a popup, tutorial or notification reaction, each time Trigger
 * is called for an origin. Each origin has a priority-ordered list of triggers. Trigger injects
 * them in turn and runs the first whose CanTrigger is true, then for the land origin clears the
 * stored notification response. SkipTriggers suppresses the next call only. Nothing runs while
 * VisitFriendsStateService.RemoteSbsId is set.
 */
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using strange.extensions.injector.api;

namespace Alsanor.Adv5.Shared
{
    public class FeatureTriggerController
    {
        [Inject] public IInjector Injector { private get; set; }
        [Inject] public LocalNotificationService LocalNotificationService { private get; set; }
        [Inject] public VisitFriendsStateService VisitFriendsStateService { private get; set; }

        private bool skipTriggers = false;
        /// <summary>
        /// Trigger instances are shared across calls and injected again each time. List order is
        /// the priority, because only the first trigger that can fire runs. An origin missing from
        /// this table makes Trigger throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<TriggerOrigin, List<IFeatureTrigger>> triggers = new Dictionary<TriggerOrigin, List<IFeatureTrigger>>
        {
            {
                TriggerOrigin.Land,
                new List<IFeatureTrigger>
                {
                    new FacebookConnectEnergyRewardTrigger(),
                    new UpgradeBuildingTutorialTrigger(),
                    new LandmarkTutorialTrigger(),
                    new SeasonalPopupTrigger(),
                    new VisitingFriendsTutorialTrigger(),
                    new FeedbackPopupTrigger(),
                    new SeasonalPlaceRewardReminderTrigger(),
                    new SalePopupTrigger(),
                    new LandmarkNotificationTrigger(),
                    new UpgradeFinishedNotificationTrigger(),
                    new ShrubsRefilledNotificationTrigger(),
                    new EnergyRefillNotificationTrigger(),
                    new FacebookConnectPopupTrigger()
                }
            },
            {
                TriggerOrigin.Outside,
                new List<IFeatureTrigger>
                {
                    new Play3rdSceneTutorialTrigger(),
                    new LandmarkTutorialTrigger()
                }
            },
            {
                TriggerOrigin.Inside,
                new List<IFeatureTrigger>
                {
                    new SeasonalPlaceRewardReminderTrigger(),
                    new UnlockSceneTrigger()
                }
            }
        };

        public void Trigger(TriggerOrigin origin)
        {
            if (skipTriggers)
            {
                // The flag is used up by this single call, before the RemoteSbsId check.
                skipTriggers = false;
                return;
            }

            if (StringExtension.IsNullOrEmpty(VisitFriendsStateService.RemoteSbsId))
            {
                List<IFeatureTrigger> relevantTriggers = triggers[origin];
                foreach (IFeatureTrigger trigger in relevantTriggers)
                {
                    // Injection must come before CanTrigger, because the triggers read injected
                    // services inside their checks.
                    Injector.Inject(trigger);

                    if (trigger.CanTrigger())
                    {
                        trigger.Trigger();
                        break;
                    }
                }

                // This runs even when no trigger fired, so arriving on land always discards the
                // pending notification response.
                PostTrigger(origin);
            }
        }

        public void SkipTriggers()
        {
            skipTriggers = true;
        }

        private void PostTrigger(TriggerOrigin origin)
        {
            if (TriggerOrigin.Land.Equals(origin))
            {
                LocalNotificationService.ClearNotificationReponse();
            }
        }
    }
}
