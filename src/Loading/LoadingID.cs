// Who reports progress to the loading screen (LoadingController keeps one progress callback per id).
namespace Alsanor.Adv5.Loading
{
    public enum LoadingID
    {
        Bootstrap,
        Island,
        IslandContent,
        FunnelCaptions,
        Dialogue,
        HiddenObject,
        HiddenObjectContent,
        HighscoreToSceneBrowser
    }
}
