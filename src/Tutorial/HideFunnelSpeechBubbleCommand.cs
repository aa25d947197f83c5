/*
 * Hides the funnel speech bubble that belongs to an arrow position. The position is fixed at
 * construction and passed to the controller on Execute.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Tutorial
{
    public class HideFunnelSpeechBubbleCommand : ICommand
    {
        /// <summary>
        /// Chosen by the creator of the command and never changed, so each instance always hides
        /// the same bubble.
        /// </summary>
        private readonly SpeechBubbleArrowPosition position;

        #region Constructor

        public HideFunnelSpeechBubbleCommand(SpeechBubbleArrowPosition position)
        {
            this.position = position;
        }

        #endregion

        #region Properties

        //Injects
        [Inject]
        public FunnelSpeechBubbleController FunnelSpeechBubbleController { private get; set; }

        #endregion

        #region ICommand Members

        public void Execute()
        {
            FunnelSpeechBubbleController.HideSpeechBubble(position);
        }
        #endregion
    }
}
