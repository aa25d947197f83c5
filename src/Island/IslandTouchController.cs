/*
 * Turns a tap on the island into a selection action. IslandSelectionProvider finds the tapped
 * item, which can be none, and the item is handed to a chain of handlers built once in Init. Init
 * must run before the first click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class IslandTouchController : IPointerClickHandler
    {
        [Inject] public InjectionFactory InjectionFactory { get; set; }
        [Inject] public IslandSelectionProvider IslandSelectionProvider { get; set; }

        private IsoItemSelectionChain responsibilityChain;

        public void Init()
        {
            // Handlers are added in a fixed order, from aborting placement through to selecting
            // the touched item. Reordering these Add calls changes which handler gets the tap
            // first.
            responsibilityChain = InjectionFactory.Create<IsoItemSelectionChain>();
            responsibilityChain.Add(InjectionFactory.Create<AbortWhilePlacing>());
            responsibilityChain.Add(InjectionFactory.Create<CollectCoinsFromTouched>());
            responsibilityChain.Add(InjectionFactory.Create<FinishUpgrade>());
            responsibilityChain.Add(InjectionFactory.Create<DeselectCurrentSelection>());
            responsibilityChain.Add(InjectionFactory.Create<ChangeCurrentSelection>());
            responsibilityChain.Add(InjectionFactory.Create<SelectTouched>());
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            var isoItem = IslandSelectionProvider.GetIsoItemAtScreenPoint(eventData.position);
            responsibilityChain.Execute(isoItem);
        }
    }
}
