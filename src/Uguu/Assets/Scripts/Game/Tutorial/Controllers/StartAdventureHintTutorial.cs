using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Adventure;
using Alsanor.Adv5.Collection;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Events;
using Alsanor.Coroutines;
using Alsanor.Adv5.Audio;
using Alsanor.Utils;
using Alsanor.Adv5.Services;
using TaskStackEvents = Alsanor.Adv5.Events.TaskStackEvents;
using RewardFieldsEvents = Alsanor.Adv5.Events.RewardFieldsEvents;

namespace Alsanor.Adv5.Tutorial
{
    public class StartAdventureHintTutorial : ShowTapGestureOnHintCommand
    {
        [Inject]
        public AdventureSceneController AdventureSceneController { private get; set; }
        
        [Inject]
        public AdventureUIController AdventureUIController { private get; set; }
        
        protected override Camera GetItemCamera()
        {
            return AdventureSceneController.SceneRoot.Camera;
        }
        
        protected override int GetSortingOrder()
        {
            return AdventureUIController.SceneRoot.Canvas.sortingOrder + 1;
        }
        
        protected override Transform GetHintTransform()
        {
            return AdventureUIController.SceneRoot.HintButtonView.HintButton.transform;
        }
    }
}
