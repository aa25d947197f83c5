// One link of the adventure scene's tap handling chain (HandlePointerClickChain): the first that responds handles the tap.
using UnityEngine;

namespace Alsanor.Adv5.Adventure
{
    public interface IHandlePointerClick
    {
        bool DoesRespond(Transform item, int itemsCount);
        void Respond(Transform item);
    }
}
