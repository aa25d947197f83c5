/*
 * Async command that shows the HUD group of the given type by awaiting HudController.Display.
 */
using System.Collections;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Hud {
  public class DisplayHudCommand : ICommandAsync {
    private readonly HudGroupType type;

    public DisplayHudCommand(HudGroupType type) {
      this.type = type;
    }

    [Inject]
    public HudController HudController { private get; set; }

    public IEnumerator Execute() {
      return HudController.Display(type).Await();
    }
  }
}
