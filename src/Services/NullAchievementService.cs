/*
 * No-op IAchievementService: Authenticate finishes at once through an empty coroutine,
 * IsAuthenticated always reports false, and every other member does nothing. Callers can therefore
 * use it wherever achievements should have no effect.
 */
using System.Collections;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
    public class NullAchievementService : IAchievementService
    {
        public void Init()
        {
        }

        public IEnumerator Authenticate()
        {
            return Alsanor.Coroutines.Coroutines.Empty();
        }

        public bool IsAuthenticated()
        {
            return false;
        }

        public void SignOut()
        {
        }

        public void UpdateAchievement<T>() where T : IAchievement
        {
        }

        public void UpdateIncrementalAchievement<T>() where T : IIncrementalAchievement
        {
        }

        public void UpdateAllAchievements()
        {
        }

        public void ShowAchievements()
        {
        }
    }
}
