// The game's line component: a spoken line of the adventure (a dialogue text key), chained to the next line; it is
// completed when the player has read it.
namespace Alsanor.Adv5.Adventure
{
    public class LineComponent : AdventureComponent, ITrackingCheckpoint
    {
        public LineComponent next;

        public string Line { get; private set; }
        public AdventureSceneItem Item { get; private set; }
        public TrackingCheckpoint TrackingCheckpoint { get; private set; }

        public LineComponent(string textKey, AdventureSceneItem item, bool isTrackingCheckpoint)
        {
            Line = textKey;
            Item = item;
            TrackingCheckpoint = new TrackingCheckpoint { IsActive = isTrackingCheckpoint };
        }

        public override void Complete()
        {
            if (!IsCompleted)
            {
                TrackingCheckpoint.IsTriggered = true;
            }
            base.Complete();
        }
    }
}
