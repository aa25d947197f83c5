/*
 * Links a fullscreen button view to IFullscreenService: a press toggles fullscreen, and a state
 * change swaps the button icon.
 */
using System;
using UnityEngine.EventSystems;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class FullscreenButtonViewController : IDisposable
    {
	    FullscreenButtonView button;

	    [Inject]
        public IFullscreenService FullscreenService {get; private set;}

		public void Init(FullscreenButtonView button)
		{
			this.button = button;
			// Init stores the button and starts it hidden.
			this.button.gameObject.SetActive (false);
		}

		public void Dispose()
		{
			// Dispose reads the stored button, so Init must have run before it.
			button.TouchInteractionReceiver.OnPointerDownAction -= OnFullscreenButton;
			FullscreenService.OnFullscreenStateChanged -= OnFullscreenStateChanged;
		}

		void OnFullscreenStateChanged ()
		{
			UpdateButtonState ();
		}
			
		void OnFullscreenButton (PointerEventData eventData)
		{
			FullscreenService.ToggleFullscreen ();
		}

		void UpdateButtonState ()
		{
			// In fullscreen the button shows the window icon; otherwise it shows the fullscreen
			// icon.
			button.ButtonImage.sprite = FullscreenService.IsFullscreen () ? button.WindowSprite : button.FullscreenSprite;
		}
    }
}
