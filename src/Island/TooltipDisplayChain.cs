/*
 * Keeps tooltip view controllers in one priority list and also grouped per iso item.
 * GetActiveTooltip returns the first controller, in overall add order, whose DoesRespond is true,
 * or null if none responds. Dispose disposes only those controllers that implement IDisposable.
 */
using System.Collections.Generic;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class TooltipDisplayChain : System.IDisposable
    {
        readonly List<TooltipViewController> chain = new List<TooltipViewController>();

        public Dictionary<IsoItemState, List<TooltipViewController>> ChainDictionary = new Dictionary<IsoItemState, List<TooltipViewController>>();

        /// <summary>
        /// Order is important - add highest priority selections first
        /// </summary>
        /// <param name="selection">Any tooltip controller</param>
        public void Add(IsoItemState key, TooltipViewController selection)
        {
            chain.Add(selection);
            // Each item's list keeps the same relative order as the main list.
            if (ChainDictionary.ContainsKey(key))
            {
                ChainDictionary[key].Add(selection);
            }
            else
            {
                ChainDictionary.Add(key, new List<TooltipViewController>{selection});
            }
        }

        public TooltipViewController GetActiveTooltip()
        {
            foreach (var tooltipController in chain)
            {
                if (tooltipController.DoesRespond())
                {
                    return tooltipController;
                }
            }
            return null;
        }

        public void Dispose()
        {
            foreach (var tooltipController in chain)
            {
                (tooltipController as System.IDisposable)?.Dispose();
            }
        }
    }
}
