/*
 * All-or-nothing achievement: progress is 0 while the latest chapter number is 1 or lower, and 100
 * once it reaches 2.
 */
namespace Alsanor.Adv5.Services
{
    public class ChapterAchievement : IAchievement
    {
        [Inject]
        public SceneStateService SceneStateService { get; private set; }

        public string GetId()
        {
            return "YOUR_ACHIEVEMENT_ID_CHAPTER";
        }

        public float GetProgress()
        {
            return SceneStateService.GetLatestChapterNumber() <= 1 ? 0 : 100;
        }
    }
}
