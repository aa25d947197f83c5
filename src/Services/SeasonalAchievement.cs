/*
 * All-or-nothing achievement: 0 until the seasonal state holds at least 7 collected currency, then
 * 100; for example, 6 gives 0 and 7 gives 100.
 */
namespace Alsanor.Adv5.Services
{
    public class SeasonalAchievement : IAchievement
    {
        [Inject]
        public SeasonalStateService SeasonalStateService { get; private set; }

        public string GetId()
        {
            return "YOUR_ACHIEVEMENT_ID_SEASONAL";
        }

        public float GetProgress()
        {
            return SeasonalStateService.SeasonalState.CollectedCurrency < 7 ? 0 : 100;
        }
    }
}
