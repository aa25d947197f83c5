// The game's gate component: completes once all its input pickups/blockers are completed, then completes the
// blocker it leads to.
using System.Collections.Generic;
using System.Linq;

namespace Alsanor.Adv5.Adventure
{
    public class GateComponent : AdventureComponent
    {
        private List<InteractableComponent> requirements = new List<InteractableComponent>();
        private BlockerComponent outgoing;

        public void SetRequirements(List<InteractableComponent> requirements)
        {
            this.requirements = requirements;
        }

        public void SetOutgoingComponent(BlockerComponent outgoing)
        {
            this.outgoing = outgoing;
        }

        public void OnRequirementCompleted()
        {
            if (IsCompleted || !requirements.All(requirement => requirement.IsCompleted))
            {
                return;
            }
            Complete();
            outgoing?.Complete();
        }
    }
}
