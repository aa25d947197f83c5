/*
 * Command that, when executed, asks the injected LifeCycleService to enable a hard reload and
 * keeps no state of its own.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5
{
  public class EnableHardReloadCommand : ICommand
  {
    [Inject]
    public LifeCycleService LifeCycleService { private get; set; }
    
    public void Execute()
    {
      this.LifeCycleService.EnableHardReload();
    }
  }
}
