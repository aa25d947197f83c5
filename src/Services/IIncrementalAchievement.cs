// An achievement counted in steps (buildings, levels, photos, stars).
namespace Alsanor.Adv5.Services
{
    public interface IIncrementalAchievement
    {
        string GetId();
        int GetProgress();
    }
}
