/*
 * Supplies the adventure-specific parts of the dialogue shown before an adventure scene: the
 * Before-type lines for the given config, a breadcrumb naming the scene, and how the scene is
 * hidden and shown around the dialogue.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Services;
using UnityEngine;

namespace Alsanor.Adv5.Adventure
{
    public class ShowDialogueBeforeAdvCommand : ShowDialogueBeforeSceneCommand
    {
        private readonly SceneConfig config;

        [Inject]
        public AdventureUIController AdventureUIController { get; set; }

        [Inject]
        public AdventureSceneController AdventureSceneController { get; set; }

        [Inject]
        public AdventureUILinesController AdventureUILinesController { get; set; }

        public ShowDialogueBeforeAdvCommand(SceneConfig config)
        {
            this.config = config;
        }

        protected override IEnumerator SetSceneVisible(bool visible)
        {
            // The question-line canvas follows the visibility in both branches.
            AdventureUILinesController.SceneRoot.Canvas.enabled = visible;

            if (!visible)
            {
                AdventureUIController.HideUI();
                // When hiding, the scene is blurred and two end-of-frame points pass before the
                // scene object is deactivated below.
                yield return AdventureSceneController.Blur();

                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
            }
            else
            {
                AdventureUIController.ShowUI();
                // Activated before the unblur runs, so the scene is active during it. The
                // SetActive after the branch repeats the same value.
                scene.SetActive(visible);
                yield return AdventureSceneController.UnblurAfterDialogueButKeepSnapshot();
            }

            scene.SetActive(visible);
            yield return null;
        }

        protected override List<DialogueLineConfig> GetLines()
        {
            return DialogueConfigService.GetDialogueLinesInAdventure(config, DialogueType.Before).ToList();
        }

        protected override string GetBreadcrumb()
        {
            return $"start dialogue [before adv]: {config.SceneId}";
        }
    }
}
