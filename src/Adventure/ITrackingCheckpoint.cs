// An adventure scene component that may be a tracking checkpoint; AdventureSceneConfig counts the active and triggered ones.
namespace Alsanor.Adv5.Adventure
{
    public interface ITrackingCheckpoint
    {
        TrackingCheckpoint TrackingCheckpoint { get; }
    }

    public class TrackingCheckpoint
    {
        public bool IsActive { get; set; }
        public bool IsTriggered { get; set; }
    }
}
