// An achievement that is unlocked once its progress (0..1) is complete.
namespace Alsanor.Adv5.Services
{
    public interface IAchievement
    {
        string GetId();
        float GetProgress();
    }
}
