/*
 * Leaves the highscore screen for the scene browser. It shows the loading screen, then loads the
 * browser scene in Single mode while reporting progress. When the browser is ready it is shown for
 * a chapter, the loading screen is hidden, and the browser gets a callback that loads the island
 * scene behind the loading screen.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.SceneBrowser;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Alsanor.Adv5.HiddenObject
{
    public class OpenSceneBrowserFromSceneHighscoreCommand : ICommand
    {
        private          RectTransform origin;
        private          int           chapterNumber;

        /// <summary>
        /// Each constructor sets only one field, so the other stays at its default: origin null
        /// here, chapter 0 in the other.
        /// </summary>
        public OpenSceneBrowserFromSceneHighscoreCommand(int chapterNumber)
        {
            this.chapterNumber = chapterNumber;
        }
        
        public OpenSceneBrowserFromSceneHighscoreCommand(RectTransform origin)
        {
            this.origin = origin;
        }

        [Inject] public SceneLoader        SceneLoader        { private get; set; }

        [Inject] public PopupLoader        PopupLoader        { private get; set; }

        [Inject] public SceneStateService  SceneStateService  { private get; set; }

        [Inject] public LoadingController LoadingController { get; set; }

        public void Execute()
        {
            // Chapter 0 means none was given, so the latest active chapter is used.
            chapterNumber = chapterNumber == 0 ? SceneStateService.GetLatestActiveChapterNumber() : chapterNumber;
            
            LoadingController
                .Display()
                .OnComplete(LoadSceneBrowser)
                .Start();
        }

        void LoadSceneBrowser()
        {
            var fakeProgress = 0.0f;
            // Progress rises by 0.05 each time it is read and is clamped to 1, so it reports 1
            // from the twentieth read on.
            LoadingController.RegisterLoadingProgressReporter(LoadingID.HighscoreToSceneBrowser, () => Mathf.Clamp01(fakeProgress += 0.05f));
            
            PopupLoader.LoadAction<SceneBrowserRoot, SceneBrowserController>(
                LoadSceneMode.Single,
                false,
                OnSceneBrowserLoadComplete,
                false);
        }

        void OnSceneBrowserLoadComplete(SceneBrowserController controller)
        {
            // With no controller the method returns early, and the loading screen is not hidden.
            if (controller == null)
            {
                return;
            }

            controller.Show(origin, chapterNumber, LoadIsland);
            LoadingController.Hide().Start();
        }
        
        private void LoadIsland()
        {
            LoadingController.Display()
                .ContinueWith(() => SceneLoader.Load<IslandController>(typeof(IslandRoot), LoadSceneMode.Single))
                .StartAndCatch();
        }
    }
}
