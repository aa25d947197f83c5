/*
 * Incremental achievement that counts the player's building-category items at level 1 or higher;
 * items still at level 0 are not counted.
 */
using System.Linq;

namespace Alsanor.Adv5.Services
{
    public class BuildingAchievement : IIncrementalAchievement
    {
        [Inject]
        public IsoItemStateService IsoItemStateService { get; private set; }

        public string GetId()
        {
            return "YOUR_ACHIEVEMENT_ID_BUILDING";
        }

        public int GetProgress()
        {
            return IsoItemStateService.PlayerIsoItems
                .FindWithCategory(IsoItemCategory.Building)
                .Count(isoItem => isoItem.Level >= 1);
        }
    }
}
