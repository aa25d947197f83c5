/*
 * Handles a press of the hint button. When the button is active, hints are displayed starting from
 * the button's position and the button is set inactive; otherwise the hint objects pulse.
 */
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    internal class ShowHintsCommand : ICommand
    {
        [Inject]
        public AdventureHintController AdventureHintController { get; set; }

        [Inject]
        public AdventureUIController AdventureUIController { get; set; }

        [Inject]
        public AdventureSceneController AdventureSceneController { get; set; }

        public ShowHintsCommand()
        {
        }

        public void Execute()
        {
            // The button's UI position is converted to screen space through the canvas camera,
            // then back into scene world space through the scene camera. Setting z to 0 then puts
            // the hint origin on the z = 0 plane.
            Vector2 hintButtonScreenPosition = RectTransformUtility.WorldToScreenPoint(AdventureUIController.SceneRoot.Canvas.worldCamera, AdventureUIController.SceneRoot.HintButtonView.HintButton.transform.position);
            Vector3 hintButtonWorldPosition = AdventureSceneController.SceneRoot.Camera.ScreenToWorldPoint(hintButtonScreenPosition);
            hintButtonWorldPosition.z = 0f;

            if (AdventureHintController.HintButtonIsActive)
            {
                AdventureHintController.DisplayHints(hintButtonWorldPosition);
                AdventureHintController.SetHintButtonInactive();
            }
            else
            {
                AdventureHintController.PulseHintObjects();
            }
        }
    }
}
