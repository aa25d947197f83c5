/*
 * Preloads dialogue resources for an adventure scene. The base preload runs with this adventure's
 * lines, bundle, general asset and chapter set id. Afterwards the adventure dialogue set is
 * downloaded from the same bundle and registered with the dialogue config service.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Adventure;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using UnityEngine.SceneManagement;

namespace Alsanor.Adv5.Dialogues {
    public class PreloadDialogueResourcesAdvCommand : PreloadDialogueResourcesCommand {
        private readonly SceneConfig config;

        public PreloadDialogueResourcesAdvCommand(SceneConfig config, LoadSceneMode loadMode) : base(loadMode) {
            this.config = config;
        }

        [Inject]
        public AdventureController AdventureController { private get; set; }

        public override IEnumerator Execute() {
            return base.Execute().ContinueWith(() => DownloadAdventureDialogue());
        }

        private IEnumerator DownloadAdventureDialogue() {
            // The set is registered under the chapter of AdventureController's stored config, not
            // this command's config, so AdventureController.Init must already have run.
            var sceneConfig = AdventureController.sceneConfig;

            return DialogueResourceLoader.DownloadDialogueSet(GetBundleName(), config.GetDialogueAdventureAssetName()).OnComplete(configs => {
                DialogueConfigService.AddDialogueSet(sceneConfig.ChapterId, configs);
            });
        }

        protected override IEnumerable<DialogueLineConfig> GetLines() {
            return DialogueConfigService.GetAllDialogueLinesInAdventure(config);
        }

        protected override string GetBundleName() {
            return config.GetDialogueAssetBundleName();
        }

        protected override string GetAssetName() {
            return config.GetDialogueGeneralAssetName();
        }

        protected override string GetDialogueSetId() {
            return config.ChapterId;
        }
    }
}
