// The game's blocker component: a scene item that is completed by a tap, or, when it has a requirement, by dragging
// the required pickup onto it; its lines are keyed by the pickup's scene item (DefaultLineKey: the line on a tap).
using System.Collections.Generic;
using System.Linq;

using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class BlockerComponent : InteractableComponent
    {
        // AdventureSceneConfig keys a line without scene item by 0 (null can't be a key).
        public const int DefaultLineKey = 0;

        private PickupComponent requirement;
        private Dictionary<object, LineComponent> lines = new Dictionary<object, LineComponent>();

        public BlockerComponent(AdventureSceneItem item, string noteText, bool hasHint, bool isTrackingCheckpoint)
            : base(item, noteText, hasHint, isTrackingCheckpoint)
        {
        }

        public void SetRequirement(PickupComponent requirement)
        {
            this.requirement = requirement;
        }

        public void SetLines(Dictionary<object, LineComponent> lines)
        {
            this.lines = lines ?? new Dictionary<object, LineComponent>();
        }

        public bool HasRequirement()
        {
            return requirement != null;
        }

        public bool Requires(PickupComponent pickup)
        {
            return requirement != null && requirement == pickup;
        }

        public bool HasRequirementLine()
        {
            return lines.ContainsKey(DefaultLineKey);
        }

        // The line for a pickup dragged onto the blocker, else the blocker's own line (null when it has none).
        public LineComponent GetLineFor(PickupComponent pickup)
        {
            LineComponent line;
            if (pickup != null && pickup.Item != null && lines.TryGetValue(pickup.Item, out line))
            {
                return line;
            }
            return lines.TryGetValue(DefaultLineKey, out line) ? line : null;
        }

        // On a tap: the line about a pickup the player holds, else the blocker's own line.
        public LineComponent GetBlockerLineForCollectedPickups(List<PickupComponent> collected)
        {
            var held = collected.FirstOrDefault(pickup => pickup.Item != null && lines.ContainsKey(pickup.Item));
            return GetLineFor(held);
        }
    }
}
