/*
 * Placeholder for command entries that could not be built. Executing it always throws, so Execute
 * records Success as false.
 */
using System;

namespace Alsanor.Adv5.Services
{
    public class NullAdminToolCommand : AdminToolCommand
    {
        public NullAdminToolCommand ()
        {
        }

        protected override void DoExecute()
        {
            throw new Exception("Command arguments invalid. Deserialization failed.");
        }
    }
}
