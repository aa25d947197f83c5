/*
 * Drives an adventure scene card from the chapter's star count. Setup writes a collected/required
 * header and the completed-chapter text before the shared card setup. LockByProgress builds a lock
 * message naming how many stars are still missing. Init must run first, since both read the view
 * it casts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.SceneBrowser
{
    public class AdventureSceneCardController : SceneCardController
    {
        private AdventureSceneCard view;
        private readonly int lockedByStarsTrigger = Animator.StringToHash("locked_by_stars");

        public AdventureSceneCardController()
        {
        }

        public override void Init(SceneBrowserCard baseView, RectTransform leftCardPosition,
            RectTransform rightCardPosition, Action<SceneConfig, Button> onSceneSelected)
        {
            // The cast throws InvalidCastException if the card is not an AdventureSceneCard.
            view = (AdventureSceneCard) baseView;
            base.Init(baseView, leftCardPosition, rightCardPosition, onSceneSelected);
        }

        public override void Setup(SceneConfig sceneConfig)
        {
            var starsCollected = SceneStateService.GetStarsInChapter(sceneConfig.GetChapterNumber());
            var requiredStars = sceneConfig.Unlock.Stars;

            // Collected stars take the Regular color and the requirement takes the Inactive color,
            // so 7 of 12 stars yields 7/12 with each number in its own color tag.
            view.Header.text =
                $"<#{ColorExtensions.ToHex(view.Regular)}>{starsCollected}</color>/<#{ColorExtensions.ToHex(view.Inactive)}>{requiredStars}</color>";
            view.UnlockedText.text = LocalisationService.GetText("popup.scene_browser.completed_previous_chapter");
            base.Setup(sceneConfig);
        }

        protected override void LockByProgress()
        {
            // Reads SceneConfig from the base card instead of a parameter. The amount shown is
            // required minus collected, so 12 required and 7 collected gives 5.
            var starsCollected = SceneStateService.GetStarsInChapter(SceneConfig.GetChapterNumber());
            var requiredStars = SceneConfig.Unlock.Stars;
            var message = LocalisationService.GetText("popup.scene_browser.locked_get_more_stars", "amount",
                requiredStars - starsCollected, "icon_stars", TextMeshProConstants.Stars.ToFormattedString());
            Lock(message, lockedByStarsTrigger);
        }
    }
}
