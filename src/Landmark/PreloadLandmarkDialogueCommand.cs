/*
 * Preloads a landmark's dialogue before it is shown, with scenes loaded additively. It runs the
 * base preload first, then loads the landmark's dialogue text for the current locale and swaps it
 * in. Last, it downloads the custom backgrounds and hands them to
 * SetDialogueCustomBackgroundsCommand. The asset, bundle, set id and lines all come from the iso
 * item's config.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Landmark
{
    public class PreloadLandmarkDialogueCommand : PreloadDialogueResourcesCommand
    {
        private readonly IsoItemState isoItem;

        public PreloadLandmarkDialogueCommand(IsoItemState isoItem) : base(LoadSceneMode.Additive)
        {
            this.isoItem = isoItem;
        } 

        [Inject]
        public AssetBundleService AssetBundleService { private get; set; }

        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        public override IEnumerator Execute()
        {
            // The steps run in order. Locales are replaced before backgrounds are fetched, and the
            // backgrounds command runs only once the download yields its result.
            return base.Execute()
                .ContinueWith(() => DownloadLocales())
                .ContinueWith(() => DialogueResourceLoader.DownloadCustomBackgrounds(string.Format(AssetBundleConstants.DialogueBackgroundBundleFormat, GetBundleName())))
                .OnComplete(backgrounds => InjectionFactory.Create<SetDialogueCustomBackgroundsCommand>(new object[] { backgrounds }).Execute());
        }

        protected override string GetAssetName()
        {
            return isoItem.Config.LandmarkDialogueAssetName();
        }

        protected override string GetBundleName()
        {
            // Two steps: the set id and item id form the background name, which is then wrapped in
            // the bundle path format.
            string bundleName = string.Format(AssetBundleConstants.LandmarkDialogueBackgroundFormat, GetDialogueSetId(), isoItem.Config.Id);
            return string.Format(AssetBundleConstants.DialogueBackgroundBundlePathFormat, bundleName);
        }

        protected override string GetDialogueSetId()
        {
            return isoItem.Config.LandmarkDialogueSetId();
        }

        protected override System.Collections.Generic.IEnumerable<DialogueLineConfig> GetLines()
        {
            return DialogueConfigService.GetAllDialogueLines(GetDialogueSetId());
        }

        /// <summary>
        /// The bundle is keyed by item id alone. The asset name also carries the current bundle
        /// locale, so each language loads its own file.
        /// </summary>
        private IEnumerator DownloadLocales()
        {
            string isoItemId = isoItem.Config.Id;
            string assetBundle = string.Format(AssetBundleConstants.LandmarkDialoguesAssetBundleName, isoItem.Config.Id);
            string assetName = string.Format(AssetBundleConstants.LandmarkDialogueAssetNameFormat, LocalisationService.CurrentBundleLocale, isoItemId);
            return AssetBundleService.LoadLocalisation(assetBundle, assetName)
                .ContinueWith(json => LocalisationService.ReplaceDialoguesLocales(json));
        }
    }
}
