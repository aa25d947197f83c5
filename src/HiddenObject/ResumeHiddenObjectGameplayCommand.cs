/*
 * Resumes a paused hidden-object round: it resumes scoring, the hint button and the bonus bar,
 * then shows the UI again with DisplayUI(true). First-time preparation passes false instead.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.HiddenObject
{
    public class ResumeHiddenObjectGameplayCommand : ICommand
    {
        public ResumeHiddenObjectGameplayCommand() {}

        [Inject]
        public SceneScoring SceneScoring { get; set; }

        [Inject]
        public BonusBarViewController BonusBarViewController { get; set; }

        [Inject]
        public HintButtonViewController HintButtonViewController { get; set; }
        
        [Inject]
        public HiddenObjectUIController HiddenObjectUIController { get; set; }

        public void Execute()
        {
            SceneScoring.Resume();
            HintButtonViewController.Resume();
            BonusBarViewController.Resume();
            HiddenObjectUIController.DisplayUI(true);
        }
    }
}
