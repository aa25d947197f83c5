// A feature FeatureTriggerController may start (popups, tutorials, notification follow-ups): the first that can, does.
namespace Alsanor.Adv5.Shared
{
    public interface IFeatureTrigger
    {
        bool CanTrigger();
        void Trigger();
    }
}
