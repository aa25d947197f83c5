/*
 * Loads the funnel speech bubble scene additively, if needed, and shows one bubble with the given
 * text key and arrow position.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
    public class ShowFunnelSpeechBubbleCommand : ICommandAsync
    {
        readonly SpeechBubbleArrowPosition position;

        readonly string locaKey;

        public ShowFunnelSpeechBubbleCommand(string locaKey, SpeechBubbleArrowPosition position)
        {
            this.position = position;
            this.locaKey = locaKey;
        }

        [Inject]
        public SceneLoader SceneLoader { private get; set; }

        public IEnumerator Execute()
        {
            // The bubble is shown only once the load gives back the controller; the coroutine does
            // not wait for the fade itself.
            return SceneLoader.Load<FunnelSpeechBubbleController>(typeof(FunnelSpeechBubbleRoot), LoadSceneMode.Additive)
                .OnComplete(controller =>
                {
                    controller.ShowSpeechBubble(locaKey, position);
                });
        }
    }
}
