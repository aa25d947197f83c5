/*
 * Routes a tap through a chain of handlers added in this order: inventory, scene item, blocker,
 * generic tap. Each hit transform goes through the chain in turn. The first hit for which the
 * chain returns true stops the loop, so later hits are not handled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    /// <summary>
    /// Pointer click command.
    /// </summary>
    internal class PointerClickCommand : ICommand
    {
        private readonly IEnumerable<Transform> hits;

        private readonly int hitsCount;

        [Inject]
        public InjectionFactory InjectionFactory { get; set; }

        public PointerClickCommand(IEnumerable<Transform> hits)
        {
            this.hits = hits;
            // The hits are counted once here, and that total is passed along with every single
            // hit, so handlers can tell how many objects the tap touched.
            hitsCount = hits.Count();
        }

        public void Execute()
        {
            var handlingChain = new HandlePointerClickChain();

            handlingChain.Add(InjectionFactory.Create<HandleInventory>());
            handlingChain.Add(InjectionFactory.Create<HandleSceneItem>());
            handlingChain.Add(InjectionFactory.Create<HandleBlocker>());
            handlingChain.Add(InjectionFactory.Create<HandleGenericTap>());

            foreach (var hit in hits)
            {
                if (handlingChain.Execute(hit, hitsCount))
                {
                    break;
                }
            }
        }
    }
}
