/*
 * Initialises the achievement service and, only when Google Play Games reports a connection,
 * returns a coroutine that authenticates and then updates all achievements. Otherwise it returns
 * an empty coroutine, so the caller always gets something to iterate.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Start
{
    public class InitAchievementServiceCommand : ICommandAsync
    {
        [Inject]
        public IAchievementService AchievementService { private get; set; }

        [Inject]
        public SocialStateService SocialStateService { private get; set; }

        public IEnumerator Execute()
        {
            AchievementService.Init();

            if (SocialStateService.GooglePlayGamesStateService.IsConnected())
            {
                return Coroutines.Coroutines.ContinueWith(
                    AchievementService.Authenticate(),
                    () => AchievementService.UpdateAllAchievements());
            }

            return Coroutines.Coroutines.Empty();
        }
    }
}
