// The game's interactable adventure component: a scene item the player taps or drags onto (pickups and blockers);
// it may show a hint, count as a tracking checkpoint and be an input of a gate.
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public abstract class InteractableComponent : AdventureComponent, ITrackingCheckpoint
    {
        private GateComponent gate;

        public AdventureSceneItem Item { get; private set; }
        public string NoteText { get; private set; }
        public bool HasHint { get; private set; }
        public TrackingCheckpoint TrackingCheckpoint { get; private set; }

        protected InteractableComponent(AdventureSceneItem item, string noteText, bool hasHint, bool isTrackingCheckpoint)
        {
            Item = item;
            NoteText = noteText ?? string.Empty;
            HasHint = hasHint;
            TrackingCheckpoint = new TrackingCheckpoint { IsActive = isTrackingCheckpoint };
        }

        public void SetGate(GateComponent gate)
        {
            this.gate = gate;
        }

        public bool IsDisplayedInNote()
        {
            return NoteText.Length > 0;
        }

        public override void Begin()
        {
            Item.Display();
            base.Begin();
        }

        public void Hide()
        {
            Item.Hide();
        }

        public override void Complete()
        {
            if (IsCompleted)
            {
                return;
            }
            TrackingCheckpoint.IsTriggered = true;
            base.Complete();
            gate?.OnRequirementCompleted();
        }
    }
}
