// The game's config service: loads the config documents (Init), hands out the merged Config or one document
// by name, and keeps the player's A/B test groups (which an admin command may override or revert).
using System.Collections;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Services
{
    public interface IConfigService
    {
        IEnumerator Init();
        Config GetConfig();
        JSONNode GetConfig(string name);
        string ABTestGroups();
        void OverrideABTestGroups(string abTestGroups);
        void RevertABTestGroups();
    }
}
