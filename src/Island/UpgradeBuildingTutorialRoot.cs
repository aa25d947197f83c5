/*
 * Scene root exposing the speech bubble view that UpgradeBuildingTutorialController binds in Init.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Tutorial;

namespace Alsanor.Adv5.Island
{
    public class UpgradeBuildingTutorialRoot : SceneRoot<UpgradeBuildingTutorialRoot, UpgradeBuildingTutorialController>
    {
        public SpeechBubbleView SpeechBubble;
    }
}
