/*
 * Prepares everything needed to replay one clue's dialogues from the journal. The base preload
 * handles the dialogue lines, bundle and asset names given by the overrides, with scenes loaded
 * additively. After that come, in order, the scene's music, the chapter's dialogue and scene-item
 * texts, and the chapter thumbnail used as the dialogue background.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Journal
{
    public class PreloadClueDialoguesCommand : PreloadDialogueResourcesCommand
    {
        private readonly SceneConfig sceneConfig;
        private int clueIndex;

        public PreloadClueDialoguesCommand(SceneConfig sceneConfig, int clueIndex) : base(LoadSceneMode.Additive)
        {
            this.sceneConfig = sceneConfig;
            this.clueIndex = clueIndex;
        }

        [Inject]
        public AssetBundleService AssetBundleService { private get; set; }

        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        [Inject]
        public AudioService AudioService { private get; set; }

        public override IEnumerator Execute()
        {
            // Each download starts only after the one before it ends, and all of them run after
            // the base preload.
            return base.Execute()
                .ContinueWith(() => DownloadMusic())
                .ContinueWith(() => DownloadLocales())
                .ContinueWith(() => DownloadBackground());
        }

        protected override IEnumerable<DialogueLineConfig> GetLines()
        {
            // All hidden-object dialogue lines for this scene and clue index, for the base
            // preload.
            return DialogueConfigService.GetAllDialogueLinesInHO(sceneConfig, clueIndex);
        }

        protected override string GetBundleName()
        {
            return sceneConfig.GetDialogueAssetBundleName();
        }

        protected override string GetAssetName()
        {
            return sceneConfig.GetDialogueGeneralAssetName();
        }

        protected override string GetDialogueSetId()
        {
            // The chapter id serves as the dialogue set id.
            return sceneConfig.ChapterId;
        }

        private IEnumerator DownloadMusic()
        {
            string fullPathSceneMusicAsset = sceneConfig.MusicAssetBundleName();
            string musicAssetName = sceneConfig.MusicAssetName();
            // The scene's music starts as soon as its clip loads, while the preload is still
            // running.
            return AssetBundleService.LoadAssetAsyncIfAvailable<AudioClip>(fullPathSceneMusicAsset, musicAssetName, audioClip =>
            {
                AudioService.PlayMusic(audioClip);
            });
        }

        private IEnumerator DownloadLocales()
        {
            string bundleName = sceneConfig.ChapterLocalesAssetBundleName();
            string dialoguesAssetName = sceneConfig.LocalesDialoguesAssetName(LocalisationService.CurrentBundleLocale);
            string hiddenObjectSceneItemsAssetName = sceneConfig.LocalesHiddenObjectSceneItemsAssetName(LocalisationService.CurrentBundleLocale);

            // Both text assets come from the same chapter locale bundle and are named for the
            // current locale. The dialogue texts are replaced before the scene-item texts are
            // loaded.
            return AssetBundleService.LoadLocalisation(bundleName, dialoguesAssetName)
                .ContinueWith<JSONNode>(json => LocalisationService.ReplaceDialoguesLocales(json))
                .ContinueWith(() => AssetBundleService.LoadLocalisation(bundleName, hiddenObjectSceneItemsAssetName))
                .ContinueWith<JSONNode>(json => LocalisationService.ReplaceSceneLocales(json));
        }

        private IEnumerator DownloadBackground()
        {
            // The thumbnail is wrapped in a one-element array. The cast to object keeps Create
            // from taking that array as its whole argument list, so the command receives the array
            // itself.
            return AssetBundleService.LoadAssetAsync<Sprite>(sceneConfig.ChapterThumbnailsAssetBundleName(), sceneConfig.ChapterThumbnailsAssetName(), null)
                .ContinueWith<Sprite>(background => InjectionFactory.Create<SetDialogueCustomBackgroundsCommand>((object)new[] { background }).Execute());
        }
    }
}
