/*
 * Async command that hides the HUD through HudController.Hide, passing a clear flag.
 */
using System.Collections;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Hud {
  public class HideHudCommand : ICommandAsync {
    private readonly bool clear;

    /// <summary>
    /// The parameterless form hides without clearing.
    /// </summary>
    public HideHudCommand() : this(false) { }

    public HideHudCommand(bool clear) {
      this.clear = clear;
    }

    [Inject]
    public HudController HudController { private get; set; }

    public IEnumerator Execute() {
      return HudController.Hide(clear).Await();
    }
  }
}
