/*
 * Adds a button highlight effect to the highscore screen's island button game object.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;

namespace Alsanor.Adv5.Tutorial
{
    public class ShowBackToIslandHighlightCommand : ICommand
    {
        #region Properties

        //Injects
        [Inject]
        public SceneHighscoreController SceneHighscoreController { private get; set; }

        #endregion

        #region ICommand Members

        public void Execute()
        {
            // The island button is read when Execute runs, so the highscore scene root must
            // already be set.
            SpriteEffectFactory.AddButtonHighlight(SceneHighscoreController.SceneRoot.IslandButton.gameObject);
        }

        #endregion
    }
}
