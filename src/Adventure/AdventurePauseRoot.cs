/*
 * Empty pause root type, paired with AdventurePauseController through the generic PauseRoot base.
 */
using Alsanor.Adv5.Shared;

namespace Alsanor.Adv5.Adventure
{
    public class AdventurePauseRoot : PauseRoot<AdventurePauseRoot, AdventurePauseController>
    {
    }
}
