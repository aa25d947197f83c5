/*
 * Preloads the funnel's dialogue set through the shared dialogue preload command, using the
 * funnel's asset, set id and bundle path. Then it loads the funnel's localised dialogue text for
 * the current bundle locale, downloads the custom dialogue backgrounds, and hands them to
 * SetDialogueCustomBackgroundsCommand. Each stage starts only after the one before it has
 * finished.
 */
using System.Collections.Generic;
using System.Collections;
using Alsanor.Adv5.Dialogues;
using Alsanor.Foundation.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using static Alsanor.Coroutines.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
    public class PreloadFunnelDialoguesCommand : PreloadDialogueResourcesCommand
    {
        /// <summary>
        /// Passes additive mode to the base preload.
        /// </summary>
        public PreloadFunnelDialoguesCommand()
            : base(LoadSceneMode.Additive)
        {
        }

        [Inject]
        public AssetBundleService AssetBundleService { private get; set; }

        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        public override IEnumerator Execute()
        {
            // GetBundleName is formatted a second time here, with the background bundle format, to
            // get the bundle that holds the backgrounds.
            return base.Execute()
                .ContinueWith(DownloadLocales)
                .ContinueWith(() => DialogueResourceLoader.DownloadCustomBackgrounds(string.Format(AssetBundleConstants.DialogueBackgroundBundleFormat, GetBundleName())))
                .OnComplete(backgrounds =>
                {
                    // Runs only after the backgrounds download is complete, with its result.
                    InjectionFactory.Create<SetDialogueCustomBackgroundsCommand>(new object[] { backgrounds }).Execute();
                });
        }

        protected override string GetAssetName()
        {
            return FunnelConstants.DialogueAsset;
        }

        protected override string GetBundleName()
        {
            // Builds the bundle path from the funnel dialogue set id.
            return string.Format(AssetBundleConstants.DialogueBackgroundBundlePathFormat, GetDialogueSetId());
        }

        protected override string GetDialogueSetId()
        {
            return FunnelConstants.DialoguesSet;
        }

        protected override IEnumerable<DialogueLineConfig> GetLines()
        {
            // Gets every line in the funnel set from the dialogue config.
            return DialogueConfigService.GetAllDialogueLines(GetDialogueSetId());
        }

        private IEnumerator DownloadLocales()
        {
            // The asset name includes the current bundle locale, so each language loads its own
            // file.
            var assetName = string.Format(FunnelConstants.DialogueAssetNameFormat, LocalisationService.CurrentBundleLocale);

            // The loaded JSON replaces the dialogue locales before the backgrounds are fetched.
            return AssetBundleService.LoadLocalisation(FunnelConstants.DialoguesAssetBundleName, assetName)
                .ContinueWith((JSONNode json) => LocalisationService.ReplaceDialoguesLocales(json));
        }
    }
}
