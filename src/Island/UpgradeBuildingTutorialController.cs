/*
 * Scene controller for the tutorial speech bubble: Init binds a SpeechBubbleViewController to the
 * root's bubble before running the base Init, and FadeIn and FadeOut forward to it.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Tutorial;

namespace Alsanor.Adv5.Island
{
    public class UpgradeBuildingTutorialController : SceneController<UpgradeBuildingTutorialController, UpgradeBuildingTutorialRoot>
    {
        private SpeechBubbleViewController controller;

        public override IEnumerator Init()
        {
            controller = InjectionFactory.Create<SpeechBubbleViewController>();

            controller.Init(SceneRoot.SpeechBubble);

            return base.Init();
        }

        public void FadeIn(string textKey)
        {
            // The bubble is always shown without an arrow.
            controller.FadeIn(textKey, SpeechBubbleArrowPosition.None);
        }

        public void FadeOut()
        {
            controller.FadeOut();
        }
    }
}
