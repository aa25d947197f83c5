/*
 * Sets up the dialogue UI for the captions sequence with a callback that runs a freshly created
 * ShowNextCaptionOrFinishCommand. It then activates the dialogue root and shows the given first
 * line.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Tutorial
{
    public class InitFunnelCaptionsDialogueCommand : ICommand
    {
        private readonly DialogueLineConfig config;

        [Inject] public DialogueUIController DialogueUIController { private get; set; }

        [Inject] public InjectionFactory InjectionFactory {get;set;}

        public InitFunnelCaptionsDialogueCommand(DialogueLineConfig config)
        {
            this.config = config;
        }

        public void Execute()
        {
            // Each callback invocation creates a new command through the injection factory, so its
            // dependencies are injected at that moment.
            DialogueUIController.SetupForFunnel(() =>
            {
                InjectionFactory.Create<ShowNextCaptionOrFinishCommand>().Execute();
            });

            DialogueUIController.SceneRoot.gameObject.SetActive(true);
            DialogueUIController.DisplayLine(config);
        }
    }
}
