/*
 * Reshapes the highscore screen for the tutorial. It logs, hides the close and replay buttons
 * while showing the disabled replay button, deactivates the HUD scene root, and relabels the
 * island button with localised text. The three helpers each act on separate objects, so their
 * order does not matter.
 */
using NLog;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Tutorial
{
    public class CustomizeTutorialHighscoreScreenCommand : ICommand
    {
        /// <summary>
        /// Each instance gets its own logger for this type.
        /// </summary>
        private readonly Log Log = Log.Logger<CustomizeTutorialHighscoreScreenCommand>();
        #region Properties

        //Injects
        [Inject]
        public SceneHighscoreController SceneHighscoreController { private get; set; }
        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        [Inject]
        public HudController HudController { private get; set; }

        #endregion

        #region ICommand Members

        public void Execute()
        {
            Log.Info("funnel: customise highscore screen");
            HideButtons();
            HideEnergyBar();
            RenameIslandButton();
        }

        #endregion

        /// <summary>
        /// The disabled replay button is switched on in place of the replay button, while the close
        /// button is removed without a replacement.
        /// </summary>
        private void HideButtons()
        {
            SceneHighscoreController.SceneRoot.CloseButton.gameObject.SetActive(false);
            SceneHighscoreController.SceneRoot.ReplayButton.gameObject.SetActive(false);
            SceneHighscoreController.SceneRoot.ReplayDisabledButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Deactivates the whole HUD root game object, not just one bar.
        /// PrepareIslandForFunnelCommand later sets it active again.
        /// </summary>
        private void HideEnergyBar()
        {
            HudController.SceneRoot.gameObject.SetActive(false);
        }

        /// <summary>
        /// The label comes from the localisation service under a tutorial-specific key, replacing
        /// whatever text the button had.
        /// </summary>
        private void RenameIslandButton()
        {
            SceneHighscoreController.SceneRoot.IslandButtonText.text = LocalisationService.GetText("tutorial.ho.highscore.island_button");
        }
    }
}
