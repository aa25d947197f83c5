/*
 * Sums the levels of every player item in the landmark category and stores the total as the
 * landmark level. For example, landmarks at levels 3 and 2 give 5, and no landmarks give 0.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class UpdateLandmarkAccomplishmentCommand : ICommand
    {
        [Inject]
        public AccomplishmentsStateService AccomplishmentsStateService { private get; set; }
       
        [Inject]
        public IsoItemStateService IsoItemStateService { private get; set; }
       
        public void Execute()
        {
            int landmarkLevel = 0;
            foreach (IsoItemState isoItem in IsoItemStateService.PlayerIsoItems.FindWithCategory(IsoItemCategory.Landmark))
            {
                landmarkLevel += isoItem.Level;
            }
            // The total replaces the stored value rather than adding to it.
            AccomplishmentsStateService.SetLandmarkLevel(landmarkLevel);
        }
    }
}
