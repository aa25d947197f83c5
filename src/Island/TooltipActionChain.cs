/*
 * Keeps tooltip actions in add order and, on each Execute, shows the first one that responds. A
 * per-tooltip count goes up on each display and down on each OnComplete event. A tooltip hides
 * when its count returns to zero. HasActiveTooltip tracks whether any count is above zero, and
 * UpdatePosition moves only those tooltips.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class TooltipActionChain
    {
        public bool HasActiveTooltip { get; private set; }
        private readonly List<TooltipActionController> chain = new List<TooltipActionController>();
        private readonly Dictionary<TooltipActionController, int> activeTooltipActions = new Dictionary<TooltipActionController, int>();

        public void Add(TooltipActionController tooltip)
        {
            // Adding the same tooltip twice throws, since its dictionary key already exists.
            activeTooltipActions.Add(tooltip, 0);
            tooltip.OnComplete += () => DecreaseRefCount(tooltip);
            chain.Add(tooltip);
        }

        public void Execute()
        {
            foreach (var tooltip in chain)
            {
                if (!tooltip.DoesRespond()) continue;
                IncreaseRefCount(tooltip);
                tooltip.Display();
                // Only the first responding tooltip is shown, so the order of Add calls sets
                // priority.
                break;
            }
        }

        public void UpdatePosition(Canvas canvas)
        {
            foreach (var tt in activeTooltipActions)
            {
                if (tt.Value > 0)
                {
                    tt.Key.UpdatePosition(canvas);
                }
            }
        }

        private void IncreaseRefCount(TooltipActionController tooltip)
        {
            activeTooltipActions[tooltip]++;
            HasActiveTooltip = true;
        }

        private void DecreaseRefCount(TooltipActionController tooltip)
        {
            activeTooltipActions[tooltip]--;

            if (activeTooltipActions[tooltip] == 0)
            {
                tooltip.Hide();
            }

            CheckForActiveTooltips();
        }

        private void CheckForActiveTooltips()
        {
            // Recomputed from all counts, so one tooltip finishing leaves the flag true while
            // another is still shown.
            HasActiveTooltip = false;
            foreach (var entry in activeTooltipActions.Values)
            {
                if (entry <= 0) continue;
                HasActiveTooltip = true;
                break;
            }
        }
    }
}
