/*
 * Makes a notification button open the Helpshift FAQ. Presses are handled on pointer down through
 * the touch receiver, and the base class's click handler is overridden to do nothing.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Shared;
using Alsanor.Coroutines;
using UnityEngine.EventSystems;

namespace Alsanor.Adv5.Settings
{
	public class HelpButtonViewController : HSNotificationButtonViewController
	{
		[Inject]
		public PopupLoader PopupLoader { get; private set; }

		private TouchInteractionReceiver touchInteractionReceiver;

		public void Init(NotificationButtonView view, TouchInteractionReceiver touchInteractionReceiver)
		{
			this.touchInteractionReceiver = touchInteractionReceiver;
            // Resetting to an empty delegate drops earlier handlers, so += never acts on null and
            // OnPointerDown is the only handler.
            this.touchInteractionReceiver.OnPointerDownAction = delegate {};
            this.touchInteractionReceiver.OnPointerDownAction += OnPointerDown;
			base.Init(view);
		}

		public override void Dispose()
		{
            // Assigning an empty delegate clears every handler on the receiver, not just this one.
            touchInteractionReceiver.OnPointerDownAction = delegate {};
			base.Dispose();
		}

		private void OnPointerDown(PointerEventData eventData)
		{
			HelpshiftService.DisplayFAQ();
		}

		protected override void OnButtonClicked()
		{
		}

	}
}
