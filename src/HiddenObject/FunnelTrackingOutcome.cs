// Outcome values of round-end tracking, sent as numbers (1 = won, see SceneOutcome).
namespace Alsanor.Adv5.HiddenObject
{
    public static class FunnelTrackingOutcome
    {
        public const int Quit = 0;
    }
}
