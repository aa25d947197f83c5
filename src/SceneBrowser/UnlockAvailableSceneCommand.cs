/*
 * Unlocks the next scene that the scene state reports as unlockable and saves the unlock. For
 * hidden object scenes it also records the highest unlocked scene number. It then tracks the
 * unlock and returns the scene.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.SceneBrowser
{
    public class UnlockAvailableSceneCommand : IResultCommand<SceneConfig>
    {
        [Inject] public IGameStateService GameStateService { private get; set; }
        [Inject] public SceneStateService SceneStateService { private get; set; }
        [Inject] public ITrackingService TrackingService { private get; set; }
        [Inject] public AccomplishmentsStateService AccomplishmentsStateService { private get; set; }
        
        public SceneConfig Execute()
        {
            var sceneToUnlock = SceneStateService.GetSceneToUnlock();
            // With nothing to unlock, it saves and tracks nothing and returns null.
            if (sceneToUnlock != null)
            {
                GameStateService.Save(() =>
                {
                    SceneStateService.Unlock(sceneToUnlock.SceneId);

                    if (sceneToUnlock.IsHiddenObjectScene)
                        AccomplishmentsStateService.SetHighestUnlockedHoScene(sceneToUnlock.GetGlobalSceneNumber());
                        
                });
                // Tracking runs after Save is called, outside its callback.
                TrackingService.Track(TrackingId.Scul);
            }
            return sceneToUnlock;
        }
    }
}
