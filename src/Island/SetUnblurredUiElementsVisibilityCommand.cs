/*
 * Shows or hides the detail page's index and close buttons through PhotobookController's scene
 * root, using a visibility fixed at construction.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island {

    public class SetUnblurredUiElementsVisibilityCommand : ICommand {
        [Inject]
        public PhotobookController PhotobookController { private get; set; }

        public SetUnblurredUiElementsVisibilityCommand(bool isVisible) {
            this.isVisible = isVisible;
        }

        /// <summary>
        /// Set once by the constructor, so every Execute applies the same visibility.
        /// </summary>
        readonly bool isVisible;

        public void Execute() {
            PhotobookController.SceneRoot.DetailPage.IndexPageButton.gameObject.SetActive(isVisible);
            PhotobookController.SceneRoot.DetailPage.CloseButton.gameObject.SetActive(isVisible);
        }
    }
}
