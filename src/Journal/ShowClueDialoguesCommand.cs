/*
 * Replays a clue's dialogues around its clue-found animation. It plays the Before dialogue, then
 * shows a loading screen while the dialogue UI is hidden, then plays the scene-complete animation
 * for this clue, then the After dialogue. Each dialogue part sets the session's lines and reruns
 * the base dialogue command.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.HiddenObject;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Journal
{
    public class ShowClueDialoguesCommand : ShowDialogueSceneCommand
    {
        private readonly SceneConfig sceneConfig;
        private readonly int clue;

        public ShowClueDialoguesCommand(SceneConfig sceneConfig, int clue)
        {
            this.sceneConfig = sceneConfig;
            this.clue = clue;
        }

        [Inject]
        public DialogueConfigService DialogueConfigService { private get; set; }

        [Inject]
        public ClueImageService ClueImageService { private get; set; }

        [Inject]
        public SceneLoader SceneLoader { private get; set; }

        public override IEnumerator Execute()
        {
            // Set on the base before any dialogue runs, so both dialogue parts use the clue sprite
            // and a blurred custom background.
            ClueSprite = GetClueSprite();

            BlurCustomBackground = true;

            return ShowDialogue(DialogueType.Before)
                .ContinueWith(() => LoadingController.Display(true, 0.5f))
                .ContinueWith(() => DialogueUIController.Hide())
                .ContinueWith(() => InjectionFactory.Create<HideLoadingScreenCommand>().Execute())
                .ContinueWith(() => SceneLoader.Load<SceneCompleteController>(typeof(SceneCompleteRoot), LoadSceneMode.Additive))
                .ContinueWith(controller => controller.PlayAnimation(SceneCompleteController.SceneCompleteType.ClueFound, sceneConfig.GetSceneNumber(), GetClueId()))
                .ContinueWith(() => ShowDialogue(DialogueType.After));
        }

        private Sprite GetClueSprite()
        {
            var clueId = GetClueId();

            return ClueImageService.GetClue(sceneConfig.GetSceneNumber(), clueId);
        }

        private string GetClueId()
        {
            // The clue index is zero-based here, as in ClueIds.
            string clueId = sceneConfig.ClueIds[clue];
            return SceneConstants.CluePrefix + clueId;
        }

        private IEnumerator ShowDialogue(DialogueType dialogueType)
        {
            // Dialogue lookups number clues from one, so clue index 0 requests clue 1's lines.
            List<DialogueLineConfig> messages  = DialogueConfigService.GetDialogueLinesInHO(sceneConfig.ChapterId, sceneConfig.GetSceneNumber(), clue + 1, dialogueType).ToList();
            DialogueSession.Setup(messages);

            // Returns the base dialogue coroutine, which uses the session lines set up just
            // before.
            return base.Execute();
        }
    }
}
