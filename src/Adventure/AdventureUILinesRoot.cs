/*
 * Scene root that holds the dialogue panel's text, the speaker image and the touch receiver whose
 * events advance the lines.
 */
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class AdventureUILinesRoot : SceneRoot<AdventureUILinesRoot, AdventureUILinesController>
    {
        public TMPro.TextMeshProUGUI LinesText;
        public Image CharacterImage;
        public TouchInteractionReceiver TouchInteractionReceiver;
    }
}
