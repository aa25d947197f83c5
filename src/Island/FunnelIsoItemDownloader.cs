/*
 * A distinct type that behaves exactly like IsoItemDownloader and adds nothing to it.
 */
namespace Alsanor.Adv5.Island
{
    public class FunnelIsoItemDownloader : IsoItemDownloader
    {
    }
}
