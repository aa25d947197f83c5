/*
 * Opens the multiple-choice UI for one component. The factory builds this command for Display on a
 * MultipleChoiceNode and looks the component up from that node.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class DisplayMultipleChoiceCommand : ICommand
    {
        private readonly MultipleChoiceComponent multipleChoice;

        [Inject]
        public AdventureUIMultipleChoiceController MultipleChoiceUI { private get; set; }

        [Inject]
        public AdventureUILinesController LinesUI { private get; set; }

        public DisplayMultipleChoiceCommand(MultipleChoiceComponent multipleChoice)
        {
            this.multipleChoice = multipleChoice;
        }

        public void Execute()
        {
            MultipleChoiceUI.Show(multipleChoice);
        }
    }
}
