/*
 * Runs handlers in the order they were added. The first whose DoesRespond returns true handles the
 * tap and stops the chain.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class HandlePointerClickChain
    {
        readonly List<IHandlePointerClick> chain = new List<IHandlePointerClick>();

        public void Add(IHandlePointerClick selection)
        {
            chain.Add(selection);
        }

        /// <summary>
        /// Returns false when no handler responds, including when the chain is empty.
        /// </summary>
        public bool Execute(Transform item, int itemsCount)
        {
            foreach (var selection in chain)
            {
                if (selection.DoesRespond(item, itemsCount))
                {
                    selection.Respond(item);
                    return true;
                }
            }

            return false;
        }
    }
}
