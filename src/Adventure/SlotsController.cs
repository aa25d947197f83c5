/*
 * Routes inventory slot operations to one of two slot groups. Init must run first: it builds the
 * single-slot controller from the views, and builds the combinable controller through the
 * injection factory. Display chooses the group by whether the pickup is part of a combinable.
 * Collect, Consume, Reset and GetSlotPosition ask the combinable group first, then the single
 * group, and do nothing when neither holds the pickup.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class SlotsController
    {
        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        private ISlotViewController singleController;
        private ISlotViewController combinableController;
        private readonly int VisibilityParameter = Animator.StringToHash("Visibility");
        private Animator hintAnimator;

        public void Init(List<SlotView> slots, CombinableSlotsView combinableSlotView, Animator hintAnimator)
        {
            // Only the combinable controller is created through the factory, which lets its
            // injected AudioService be filled.
            singleController = new SingleSlotViewController(slots);
            combinableController = InjectionFactory.Create<CombinableSlotViewController>(combinableSlotView);
            this.hintAnimator = hintAnimator;
        }

        public void Display(PickupComponent pickup)
        {
            if (pickup.IsPartOfCombinable())
            {
                combinableController.Display(pickup);
            }
            else
            {
                singleController.Display(pickup);
            }
        }

        public void Collect(PickupComponent pickup)
        {
            if (combinableController.Contains(pickup))
            {
                combinableController.Collect(pickup);
            }
            else if (singleController.Contains(pickup))
            {
                singleController.Collect(pickup);
            }
        }

        public void Consume(PickupComponent pickup)
        {
            if (combinableController.Contains(pickup))
            {
                combinableController.Consume(pickup);
            }
            else if (singleController.Contains(pickup))
            {
                singleController.Consume(pickup);
            }
        }

        public void Reset(PickupComponent pickup)
        {
            if (combinableController.Contains(pickup))
            {
                combinableController.Reset(pickup);
            }
            else if (singleController.Contains(pickup))
            {
                singleController.Reset(pickup);
            }
        }

        public Vector3 GetSlotPosition(PickupComponent pickup)
        {
            if (combinableController.Contains(pickup))
            {
                return combinableController.GetSlotPosition(pickup);
            }
            if (singleController.Contains(pickup))
            {
                return singleController.GetSlotPosition(pickup);
            }
            // A pickup held by neither group gets Vector3.zero.
            return Vector3.zero;
        }

        public List<PickupComponent> GetCollectedPickups()
        {
            List<PickupComponent> pickups = new List<PickupComponent>();
            // Single-slot pickups are listed before combinable ones.
            pickups.AddRange(singleController.GetCollectedPickups());
            pickups.AddRange(combinableController.GetCollectedPickups());
            return pickups;
        }

        public SlotViewController GetController(SlotView view)
        {
            var result = singleController.GetController(view);
            // Single slots are searched first, then the combinable group; the result is null when
            // no slot owns the view.
            return result ?? combinableController.GetController(view);
        }

        public void ActivateHint()
        {
            // "Visibility" is fired as a trigger on the slot-hint animator.
            hintAnimator.SetTrigger(VisibilityParameter);
        }
    }
}
