/*
 * Fills in the adventure parts of the dialogue shown after an adventure scene: the lines of the
 * requested type for the given config, a breadcrumb with the scene id, and the switching of
 * visibility.
 */
using System.Collections.Generic;
using System.Linq;
using Alsanor.Adv5.Adventure;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Dialogues {
    public class ShowDialogueAfterAdvCommand : ShowDialogueAfterSceneCommand {
        private readonly SceneConfig config;

        [Inject]
        public AdventureSceneController AdventureSceneController { get; set; }
        [Inject]
        public AdventureUIController AdventureUIController { get; set; }

        public ShowDialogueAfterAdvCommand(SceneConfig config) {
            this.config = config;
        }

        protected override void SetSceneVisible(bool visible) {
            // Hiding deactivates both the scene's parent object and the adventure UI root; showing
            // reactivates both.
            AdventureSceneController.SceneRoot.SceneParent.gameObject.SetActive(visible);
            AdventureUIController.SceneRoot.gameObject.SetActive(visible);
        }

        protected override List<DialogueLineConfig> GetLines(DialogueType type) {
            return DialogueConfigService.GetDialogueLinesInAdventure(config, type).ToList();
        }

        protected override string GetBreadcrumb() {
            return $"start dialogue [after adv]: {config.SceneId}";
        }
    }
}
