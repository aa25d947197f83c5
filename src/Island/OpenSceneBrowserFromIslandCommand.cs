/*
 * Opens the scene browser popup from the island. Once the popup controller is loaded, it hides the
 * island side UI, chooses the chapter to focus and shows the browser from the origin rect. When
 * the browser's callback runs, the island HUD, side UI and play-button notifications are restored.
 */
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.SceneBrowser;
using Alsanor.Adv5.Services;
using UnityEngine;
using Alsanor.Adv5.Hud;
using UnityEngine.SceneManagement;

namespace Alsanor.Adv5.Island
{
    public class OpenSceneBrowserFromIslandCommand : ICommand
    {
        private readonly RectTransform origin;
        private int chapterNumber;

        public OpenSceneBrowserFromIslandCommand(RectTransform origin)
        {
            this.origin = origin;
        }

        public OpenSceneBrowserFromIslandCommand(RectTransform origin, int chapterNumber)
        {
            this.origin = origin;
            this.chapterNumber = chapterNumber;
        }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public HudController HudController { get; set; }

        [Inject]
        public SceneStateService SceneStateService { private get; set; }

        [Inject]
        public PopupLoader PopupLoader{ private get; set; }

        [Inject]
        public IslandUIController IslandUiController { private get; set; }
        
        public void Execute()
        {
            PopupLoader.LoadAction<SceneBrowserRoot, SceneBrowserController>(LoadSceneMode.Additive, false, ShowSceneBrowser, false);
        }
        
        private void ShowSceneBrowser(SceneBrowserController controller)
        {
            InjectionFactory.Create<HideIslandSideUICommand>().Execute();
            // Zero means no chapter was given, so the latest active chapter is used. For example,
            // the one-argument constructor leaves 0 and falls back here. The field keeps the
            // chosen chapter afterwards.
            chapterNumber = chapterNumber != 0 ? chapterNumber : SceneStateService.GetLatestActiveChapterNumber();
			// The testing override applies only when chapter selection is enabled and the test
			// chapter is not beyond the latest chapter number.
			if (Testing.SceneTestingUtil.IsChapterSelectionEnabled() && Testing.SceneTestingUtil.TestFocusChapter <= SceneStateService.GetLatestChapterNumber())
			{
				chapterNumber = Testing.SceneTestingUtil.TestFocusChapter;
			}
            // The callback restores the island HUD group, the side UI and the play-button
            // notifications.
            controller.Show(origin, chapterNumber, () =>
            {
                HudController.Display(HudGroupType.Island);
                InjectionFactory.Create<ShowIslandSideUICommand>().Execute();
                IslandUiController.UpdatePlayButtonNotifications();
            });
        }
    }
}
