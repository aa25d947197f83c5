/*
 * Starts a dialogue by activating the dialogue UI and scene roots and showing the session's
 * current line in both. The returned coroutine ends only when the dialogue scene controller's
 * completion wait ends.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Dialogues {
    public class BeginDialogueSequenceCommand : ICommandAsync {
        [Inject]
        public DialogueUIController DialogueUIController { get; set; }
        [Inject]
        public DialogueSceneController DialogueSceneController { get; set; }
        [Inject]
        public DialogueSession DialogueSession { get; set; }

        public IEnumerator Execute() {
            DialogueUIController.SceneRoot.gameObject.SetActive(true);
            DialogueSceneController.SceneRoot.gameObject.SetActive(true);

            DialogueLineConfig line = DialogueSession.GetLine();
            DialogueUIController.DisplayLine(line);
            DialogueSceneController.DisplayLine(line);

            return DialogueSceneController.AwaitCompletion();
        }
    }

}
