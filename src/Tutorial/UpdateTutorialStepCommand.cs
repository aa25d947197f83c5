/*
 * Records a tutorial step: logs it, applies TutorialStateService.UpdateStep inside the callback
 * given to GameStateService.Save, then calls ForceSaveGameState after that save.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using NLog;

namespace Alsanor.Adv5.Tutorial
{
    public class UpdateTutorialStepCommand : ICommand
    {
        private readonly string step;
		private readonly Log Log = NLog.Log.Logger<UpdateTutorialStepCommand>();

		public UpdateTutorialStepCommand(string step)
        {
            this.step = step;
        }

        [Inject]
        public TutorialStateService TutorialStateService { private get; set; }
        
        [Inject]
        public IGameStateService GameStateService { private get; set; }
        
        public void Execute()
        {
			Log.Info("funnel: update tutorial step: {0}", step);
			GameStateService.Save(() => TutorialStateService.UpdateStep(step));
			GameStateService.ForceSaveGameState();
        }
    }
}
