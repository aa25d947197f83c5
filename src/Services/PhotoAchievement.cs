/*
 * Incremental achievement whose step count is the photobook's completed-photo count, read from
 * PhotobookStateService.
 */
namespace Alsanor.Adv5.Services
{
    public class PhotoAchievement : IIncrementalAchievement
    {
        [Inject]
        public PhotobookStateService PhotobookStateService { get; private set; }
        
        public string GetId()
        {
            return "YOUR_ACHIEVEMENT_ID_PHOTO";
        }

        public int GetProgress()
        {
            return PhotobookStateService.CompletedPhotos;
        }
    }
}
