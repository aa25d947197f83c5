/*
 * Incremental achievement whose step count is the scene number SceneConfigService unlocks for the
 * flower total of the player's iso items.
 */
namespace Alsanor.Adv5.Services
{
    public class LevelAchievement : IIncrementalAchievement
    {
        [Inject]
        public SceneConfigService SceneConfigService { private get; set; }
        
        [Inject]
        public IsoItemStateService IsoItemStateService { private get; set; }

        public string GetId()
        {
            return "YOUR_ACHIEVEMENT_ID_LEVEL";
        }

        public int GetProgress()
        {
            int totalFlowers = IsoItemStateService.PlayerIsoItems.GetTotalFlowers();
            return SceneConfigService.GetUnlockedSceneNumber(totalFlowers);
        }
    }
}
