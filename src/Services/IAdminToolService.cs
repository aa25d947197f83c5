// Commands queued for this player by the admin tool: loaded at start, marked complete after running.
using System.Collections;
using System.Collections.Generic;

namespace Alsanor.Adv5.Services
{
    public interface IAdminToolService
    {
        IEnumerator<List<AdminToolCommand>> LoadCommands();
        IEnumerator CompleteCommands(List<AdminToolCommand> commands);
    }
}
