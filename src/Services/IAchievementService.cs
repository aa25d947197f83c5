// Platform achievements (Google Play Games / Null variants): sign-in and progress updates by achievement type.
using System.Collections;

namespace Alsanor.Adv5.Services
{
    public interface IAchievementService
    {
        void Init();
        IEnumerator Authenticate();
        bool IsAuthenticated();
        void SignOut();
        void ShowAchievements();
        void UpdateAchievement<T>() where T : IAchievement;
        void UpdateIncrementalAchievement<T>() where T : IIncrementalAchievement;
        void UpdateAllAchievements();
    }
}
