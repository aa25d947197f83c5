/*
 * Only the lines differ from the base command. It takes the adventure dialogue lines of the
 * requested type for the given scene config and inherits everything else.
 */
using System.Collections.Generic;
using System.Linq;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Dialogues {
    public class ShowDialogueAfterCliffhangerCommand : ShowDialogueAfterSceneCommand {
        private readonly SceneConfig config;

        public ShowDialogueAfterCliffhangerCommand(SceneConfig config) {
            this.config = config;
        }

        protected override List<DialogueLineConfig> GetLines(DialogueType type) {
            return DialogueConfigService.GetDialogueLinesInAdventure(config, type).ToList();
        }
    }
}
