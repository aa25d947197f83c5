// The (Android) back button: updated each frame by LifeCycleService, can be disabled or locked (Android/Null variants).
namespace Alsanor.Adv5.Services
{
    public interface IBackButtonService : ILifeCycleUpdate
    {
        bool IsLocked { get; set; }
        void Enable(bool ignoreLock = false);
        void Disable(bool ignoreLock = false);
    }
}
