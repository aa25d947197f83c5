/*
 * Shows a network tooltip above unlocked items while energy is at or below a configured threshold.
 * The tooltip's content stays hidden until the icon config has loaded. Display runs its work once
 * after each Init: it hides and disables the sub-group, starts an async config load, and wires the
 * button. The load callback sets the icon and then shows the sub-group and makes it interactive. A
 * click creates and runs the command that opens the network popup.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
	public class AlsanorNetworkTooltipViewController : TooltipViewController
	{
		private static readonly Vector2 offset = new Vector2(15f, -143f);

		private bool isLoading;

		[Inject]
		public SceneStateService SceneStateService { private get; set; }

		[Inject]
		public AlsanorNetworkConfigService AlsanorNetworkConfigService { private get; set; }

		[Inject]
		public EnergyStateService EnergyStateService { private get; set; }

		[Inject]
		public ConstantsConfigService ConstantsConfigService { private get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		public override bool DoesRespond()
		{
			// The tooltip responds only when the item is unlocked and current energy does not
			// exceed the threshold. For example, with a threshold of 10, an energy of 10 responds
			// and an energy of 11 does not.
			return SceneStateService.IsIsoItemUnlocked(isoItem.Config) && !(EnergyStateService.EnergyState.CurrentEnergy > ConstantsConfigService.AlsanorNetworkConfig.EnergyThreshold);
		}

		public override Alignment GetAlignment()
		{
			return Alignment.Top;
		}

		public override Vector2 Offset()
		{
			return offset;
		}

		protected override void Init()
		{
			isLoading = false;
			base.Init();
		}

		protected override void Display(IslandTooltipView view)
		{
			// isLoading stops repeat Display calls from starting another load and another listener
			// setup. Only Init resets it, so later Display calls do nothing until the next Init.
			if (!isLoading)
			{
				isLoading = true;
				AlsanorNetworkTooltipView alsanorNetworkTooltipView = view as AlsanorNetworkTooltipView;
				alsanorNetworkTooltipView.SubCanvasGroup.alpha = 0f;
				alsanorNetworkTooltipView.SubCanvasGroup.interactable = false;
				DisplayIcon();
				AddListeners(alsanorNetworkTooltipView);
			}
		}

		private void DisplayIcon()
		{
			AlsanorNetworkConfigService.LoadConfig().ContinueWith(delegate(Alsanor.Coroutines.OptionalResult<AlsanorNetworkConfig> result)
			{
				// The view is checked again because it may be gone by the time the load finishes.
				// If the result is empty, the sub-group stays hidden and non-interactive.
				if (result.HasValue && view != null)
				{
					AlsanorNetworkTooltipView alsanorNetworkTooltipView = view as AlsanorNetworkTooltipView;
					alsanorNetworkTooltipView.Icon.sprite = result.Value.Icon;
					alsanorNetworkTooltipView.SubCanvasGroup.alpha = 1f;
					alsanorNetworkTooltipView.SubCanvasGroup.interactable = true;
				}
			}).StartAndCatch();
		}

		private void AddListeners(AlsanorNetworkTooltipView view)
		{
			// Existing listeners are cleared first, so a reused view does not open the popup more
			// than once per click.
			view.Button.onClick.RemoveAllListeners();
			view.Button.onClick.AddListener(OnButtonClick);
		}

		private void OnButtonClick()
		{
			InjectionFactory.Create<OpenAlsanorNetworkPopupCommand>().Execute();
		}
	}
}
