/*
 * Controls one clue slot in the journal: its sprite, whether it shows the clue or an unknown
 * placeholder, its visibility, and a click that replays the clue's dialogues over the journal. The
 * click runs a coroutine chain that preloads resources, hides the journal and scene browser, and
 * plays the dialogues. It then restores the journal and starts the island music.
 */
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using AudioService = Alsanor.Adv5.Services.AudioService;
using Object = UnityEngine.Object;

namespace Alsanor.Adv5.Journal
{
    public class JournalClueController
    {
        private readonly JournalClueView view;
        private JournalDialogueLoaderController dialogueLoaderController;

        public JournalClueController(JournalClueView view, JournalDialogueLoaderController dialogueLoaderController)
        {
            this.view = view;
            this.dialogueLoaderController = dialogueLoaderController;
        }

        [Inject]
        public ClueImageService ClueImageService { private get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public LoadingController LoadingController { private get; set; }

        [Inject]
        public SceneConfigService SceneConfigService { private get; set; }

        [Inject]
        public AudioService AudioService { protected get; set; }

        [Inject]
        public AssetBundleService AssetBundleService { private get; set; }

        public void SetClueSprite(SceneConfig config, int clueIndex)
        {
            // The clue id is the clue prefix plus the config's entry at clueIndex, so an index
            // outside ClueIds throws.
            string clueId = GetClueId(config, clueIndex);
            Sprite sceneThumbnail = ClueImageService.GetClue(config.GetSceneNumber(), clueId);

            view.Image.sprite = sceneThumbnail;
        }

        public void SetFound(bool found)
        {
            view.Image.gameObject.SetActive(found);
            view.Unknown.gameObject.SetActive(!found);
            // Fades the image to full alpha over 0.1 seconds.
            view.Image.DOFade(1, 0.1f);
        }

        public void SetVisible(bool isVisible)
        {
            view.Container.gameObject.SetActive(isVisible);
        }

        public void AddListener(string chapter, int sceneNumber, int clue)
        {
            // Earlier listeners are removed, so a reused slot reacts only with its latest chapter,
            // scene and clue.
            view.ClueButton.onClick.RemoveAllListeners();
            view.ClueButton.onClick.AddListener(() => OnClick(chapter, sceneNumber, clue));
        }

        private void OnClick(string chapter, int sceneNumber, int clue)
        {
            dialogueLoaderController.Display();

            // The scene number is padded to two digits, so chapter "c1" with scene 3 gives
            // "c1-03".
            SceneConfig sceneConfig = SceneConfigService.GetConfig($"{chapter}-{sceneNumber:d2}");

            // The loading screen is shown before the journal stops rendering and again after the
            // dialogues. It is hidden only as the last step, after the journal renders again and
            // the dialogue loader is hidden. Island music loading is started but not awaited, so
            // the chain goes on while it downloads.
            CoroutinesExtension.StartAndCatch(InjectionFactory.Create<PreloadClueDialoguesCommand>(sceneConfig, clue).Execute()
                .ContinueWith(() => LoadingController.Display(true, 0.5f))
                .ContinueWith(() => InjectionFactory.Create<DisplaySceneBrowserAndJournalCommand>(false).Execute())
                .ContinueWith(() => InjectionFactory.Create<ShowClueDialoguesCommand>(sceneConfig, clue).Execute())
                .ContinueWith(() => LoadingController.Display(true, 0.5f))
                .ContinueWith(() => StartIslandMusicDownload())
                .ContinueWith(() => InjectionFactory.Create<DisplaySceneBrowserAndJournalCommand>(true).Execute())
                .ContinueWith(() => InjectionFactory.Create<Dialogues.HideDialogueSceneCommand>().Execute())
                .ContinueWith(() => dialogueLoaderController.Hide())
                .ContinueWith(() => InjectionFactory.Create<HideLoadingScreenCommand>().Execute()));
        }

        private static string GetClueId(SceneConfig config, int clueIndex)
        {
            return SceneConstants.CluePrefix + config.ClueIds[clueIndex];
        }

        private void StartIslandMusicDownload()
        {
            // The clip arrives through the callback, which starts it as music.
            Coroutines.Coroutines.Start(AssetBundleService.LoadAssetAsyncIfAvailable<AudioClip>(AssetBundleConstants.IslandMusicBundleName, AssetBundleConstants.IslandMusicAssetName, audioClip =>
            {
                AudioService.PlayMusic(audioClip);
            }));
        }
    }
}
