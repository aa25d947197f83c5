/*
 * Waits until the island scene controller is available, then highlights the energy HUD. The
 * highlight happens only when the popup loader has no entries. Execute returns at once, and the
 * wait runs as a started coroutine whose errors are caught by StartAndCatch.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
    public class HighlightEnergyHUDWhenIslandLoadedCommand : ICommand
    {
		public HighlightEnergyHUDWhenIslandLoadedCommand()
        {
        }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public PopupLoader PopupLoader { private get; set; }
        
        [Inject]
        public HudViewControllerService HudViewControllerService { private get; set; }

        public void Execute()
        {
            InjectionFactory.Create<WaitForSceneControllerCommand>(typeof(IslandController)).Execute()
                .ContinueWith(() =>
                {
                    HighlightHUD();
                })
                .StartAndCatch();
        }

        void HighlightHUD()
        {
            // The popup check happens after the wait, so it reflects popups open once the island
            // is ready.
            if (!PopupLoader.HasEntries())
            {
                var energyHudViewController = (HudViewControllerService.GetController(ResourceType.Energy) as EnergyHudViewController);
                energyHudViewController.Highlight();
            }
        }
    }
}
