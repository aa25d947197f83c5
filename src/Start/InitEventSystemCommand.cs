/*
 * Looks up the scene's "EventSystem" object, or instantiates the constructor's prefab under that
 * name when none exists. It then hands the resulting EventSystem component to the event system
 * service.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    public class InitEventSystemCommand : ICommand
    {
        private readonly EventSystem eventSystemPrefab;

        public InitEventSystemCommand(EventSystem eventSystemPrefab)
        {
            this.eventSystemPrefab = eventSystemPrefab;
        }

        [Inject]
        public EventSystemService EventSystemService { private get; set; }

        [Inject] 
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        public void Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb("init event system");
            
            var eventSystemGameObject = GameObject.Find("EventSystem");
            EventSystem eventSystem = null;
            if (eventSystemGameObject == null)
            {
                eventSystem = Object.Instantiate(eventSystemPrefab);
                // The rename drops Unity's "(Clone)" suffix, so a later
                // GameObject.Find("EventSystem") locates this instance instead of creating
                // another.
                eventSystem.name = "EventSystem";
            }
            else
            {
                // If the found object has no EventSystem component, GetComponent yields null, and
                // that null is what Init receives.
                eventSystem = eventSystemGameObject.GetComponent<EventSystem>();
            }

            EventSystemService.Init(eventSystem);
        }
    }
}
