/*
 * Runs the island tutorial step that sends the player to the play button. It shows a bottom-right
 * speech bubble, waits for a tap on the play button, hides the bubble, lifts the funnel touch
 * block, and then opens the scene browser from that button.
 */
using System.Collections;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Coroutines;
using static Alsanor.Coroutines.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
    public class FunnelPlayThirdSceneCommand : ICommandAsync
    {
        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public IslandUIController IslandUiController { private get; set; }

        public IEnumerator Execute()
        {
            // Only the bubble and touch-wait steps return coroutines for the chain to wait on. The
            // block-bodied lambdas after them return nothing, so the chain does not wait on the
            // hide, unblock or open commands.
            return InjectionFactory.Create<ShowFunnelSpeechBubbleCommand>("tutorial.funnel_island5", SpeechBubbleArrowPosition.BottomRight)
                .Execute()
                .ContinueWith(() => InjectionFactory.Create<AwaitTouchCommand>(IslandUiController.SceneRoot.PlayButton.Button).Execute())
                .ContinueWith(() => { InjectionFactory.Create<HideFunnelSpeechBubbleCommand>(SpeechBubbleArrowPosition.BottomRight).Execute(); })
                .ContinueWith(() => { InjectionFactory.Create<UnblockTouchInFunnelCommand>().Execute(); })
                .ContinueWith(() => { InjectionFactory.Create<OpenSceneBrowserFromIslandCommand>(IslandUiController.SceneRoot.PlayButton.ButtonTransform).Execute(); });
        }
    }
}
