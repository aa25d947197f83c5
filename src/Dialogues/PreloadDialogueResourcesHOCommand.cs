/*
 * Preloads dialogue resources for a scene state rather than a config, always in additive load
 * mode. The lines come from GetAllDialogueLinesInHO with the scene's clues, and the bundle,
 * general asset and set id come from the scene's config.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Services;
using UnityEngine.SceneManagement;

namespace Alsanor.Adv5.Dialogues {
    public class PreloadDialogueResourcesHOCommand : PreloadDialogueResourcesCommand {
        private readonly SceneState scene;

        public PreloadDialogueResourcesHOCommand(SceneState scene) : base(LoadSceneMode.Additive) {
            this.scene = scene;
        }

        protected override IEnumerable<DialogueLineConfig> GetLines() {
            return DialogueConfigService.GetAllDialogueLinesInHO(scene.Config, scene.Clues);
        }

        protected override string GetBundleName() {
            return scene.Config.GetDialogueAssetBundleName();
        }

        protected override string GetAssetName() {
            return scene.Config.GetDialogueGeneralAssetName();
        }

        protected override string GetDialogueSetId() {
            return scene.Config.ChapterId;
        }
    }
}
