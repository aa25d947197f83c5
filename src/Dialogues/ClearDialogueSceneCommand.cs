/*
 * Synchronous command whose only effect is resetting the dialogue resource loader.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Services;
using UnityEngine;

namespace Alsanor.Adv5.Dialogues {
    public class ClearDialogueSceneCommand : ICommand {
        [Inject]
        public DialogueResourceLoader DialogueResourceLoader { private get; set; }

        public void Execute() {
            DialogueResourceLoader.Reset();
        }

    }
}
