// Where FeatureTriggerController is asked to run its triggers.
// The callers name the moments (IsoItemPlacementFinished, SceneUnlockPopupClosed); the controller keys its
// trigger lists by place: placing an item stays inside the island (scene unlocks, seasonal reminders),
// closing the scene-unlock popup leads outside to the scenes (play-third-scene and landmark tutorials).
namespace Alsanor.Adv5.Shared
{
    public enum TriggerOrigin
    {
        Land,
        Outside,
        Inside,
        IsoItemPlacementFinished = Inside,
        SceneUnlockPopupClosed = Outside
    }
}
