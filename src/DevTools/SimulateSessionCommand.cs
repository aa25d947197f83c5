/*
 * Repeatedly creates and runs a single-session simulation command while the energy service reports
 * enough energy to play a scene, passing along the per-star score estimates, then logs how many
 * sessions ran.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Settings;

namespace Alsanor.Adv5.DevTools
{
	public class SimulateSessionCommand : ICommand
	{
		[Inject]
		public EnergyStateService EnergyStateService { private get; set; }
		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		readonly NLog.Log Log = NLog.Log.Logger<SimulateSessionCommand>();

		/// <summary>
		/// Passed unchanged to every session command this instance creates.
		/// </summary>
		private readonly int[] scoreEstimatesPerStar;

		public SimulateSessionCommand(int[] scoreEstimatesPerStar)
		{
			this.scoreEstimatesPerStar = scoreEstimatesPerStar;
		}
		
		public void Execute()
		{
			int sessionCount = 0;
			// The only exit from the loop; if there is too little energy at the start, zero
			// sessions are logged.
			while(EnergyStateService.HasEnoughEnergyToPlayScene())
			{
			   sessionCount++;
			   InjectionFactory.Create<SimulateSingleHOSessionCommand>(scoreEstimatesPerStar, true).Execute(); //preSuccess = true not to break the session energy predictions
			}
			Log.Info("Sessions played: " + sessionCount);
		}
		
	}
}
