/*
 * Keeps selection handlers in insertion order and passes each touched item, possibly null, to the
 * first handler whose DoesRespond returns true. Later handlers are skipped, and if none matches,
 * nothing happens.
 */
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class IsoItemSelectionChain {
		private readonly List<IIsoItemSelection> chain = new List<IIsoItemSelection>();

		public IsoItemSelectionChain ()
		{
		}

		public void Add(IIsoItemSelection selection)
		{
			chain.Add(selection);
		}

		public void Execute(IsoItemState isoItem)
		{
			foreach(IIsoItemSelection selection in chain) {
				if (selection.DoesRespond(isoItem)) {
					selection.Respond(isoItem);
					break;
				}
			}
		}
	}

}
