/*
 * Finds the "LifeCycle" object or creates it from the constructor's prefab. It then initialises
 * the life-cycle service with that object and a one-minute background threshold, and after that
 * disables hard reload. Other start commands, such as the back button and scheduler commands,
 * register their services with this same LifeCycleService.
 */
using System;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    public class InitLifeCycleServiceCommand : ICommand
    {
        private readonly LifeCycle lifeCyclePrefab;

        public InitLifeCycleServiceCommand(LifeCycle lifeCyclePrefab)
        {
            this.lifeCyclePrefab = lifeCyclePrefab;
        }

        [Inject]
        public LifeCycleService LifeCycleService { private get; set; }

        [Inject] 
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        public void Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb("init life cycle service");
            
            var lifeCycleGameObject = GameObject.Find("LifeCycle");
            LifeCycle lifeCycle = null;
            if (lifeCycleGameObject == null)
            {
                lifeCycle = UnityEngine.Object.Instantiate(lifeCyclePrefab);
                // The rename removes the "(Clone)" suffix, so later Find calls match this instance
                // and no duplicate is made.
                lifeCycle.name = "LifeCycle";
            }
            else
            {
                // A found object without a LifeCycle component gives null, and that null is passed
                // to Init.
                lifeCycle = lifeCycleGameObject.GetComponent<LifeCycle>();
            }

            LifeCycleService.Init(lifeCycle, BackgroundThreshold());
            // This runs after Init, so hard reload is turned off on a service that is already set
            // up.
            LifeCycleService.DisableHardReload();
        }

        private TimeSpan BackgroundThreshold()
        {
            // Fixed at one minute; how the threshold is applied is decided inside
            // LifeCycleService.
            return TimeSpan.FromMinutes(1);
        }
    }
}
