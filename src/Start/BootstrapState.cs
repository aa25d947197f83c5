// Outcome of a bootstrap step. The steps yield ContinueExecution to go on, and StartBehaviour checks
// for DONE to go on: both name the same value. Any other value makes StartBehaviour reload the game.
namespace Alsanor.Adv5.Start
{
    public enum BootstrapState
    {
        ContinueExecution,
        PendingHardReload,
        CleanAssetCache,
        DONE = ContinueExecution
    }
}
