// One link of the island's iso item selection chain: the first that responds handles the touched item.
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public interface IIsoItemSelection
    {
        bool DoesRespond(IsoItemState isoItem);
        void Respond(IsoItemState isoItem);
    }
}
