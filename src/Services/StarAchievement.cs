/*
 * Incremental achievement that reports the player's total stars from SceneStateService as its
 * absolute step count.
 */
namespace Alsanor.Adv5.Services
{
    public class StarAchievement : IIncrementalAchievement
    {
        [Inject]
        public SceneStateService SceneStateService { get; private set; }

        public string GetId()
        {
            return "YOUR_ACHIEVEMENT_ID_STAR";
        }

        public int GetProgress()
        {
            return SceneStateService.TotalStars;
        }
    }
}
