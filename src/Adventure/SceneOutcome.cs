// How an adventure round ended; sent as a number in round-end tracking (1 = won, as FinishSceneCommand sends for HO).
namespace Alsanor.Adv5.Adventure
{
    public enum SceneOutcome
    {
        Quit = 0,
        Won = 1
    }
}
