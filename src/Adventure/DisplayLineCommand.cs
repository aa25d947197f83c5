/*
 * Passes one line component to the lines UI to show it; CollectPickupCommand, EndDragCommand and
 * the factory all create and run this command.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class DisplayLineCommand : ICommand
    {
        private readonly LineComponent line;

        [Inject]
        public AdventureUILinesController LinesUI { get; set; }

        public DisplayLineCommand(LineComponent line)
        {
            this.line = line;
        }

        public void Execute()
        {
            LinesUI.ShowLines(line);
        }
    }
}
