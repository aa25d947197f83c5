/*
 * Runs a confirm/cancel popup. The view is hidden on construction. Display sets the text, wires
 * both buttons and shows the view. Either button clears all listeners and hides the view before
 * running its own callback.
 */
using System;

namespace Alsanor.Adv5.Settings {
  public class ConfirmPopupController : IDisposable {
	ConfirmPopupRoot view;

	public ConfirmPopupController(ConfirmPopupRoot view) {
	  this.view = view;
	  
	  view.gameObject.SetActive(false);
	}

	public void Display(string text, Action confirmAction, Action cancleAction) {
	  view.ConfirmText.text = text;
	  view.ConfirmButton.onClick.AddListener(delegate {
		Dispose();
		confirmAction();
	  });
	  view.CancelButton.onClick.AddListener(delegate {
		Dispose();
		cancleAction();
	  });

	  view.gameObject.SetActive(true);
	}

	public void Dispose() {
	  // RemoveAllListeners also drops any listener added to these buttons elsewhere, not only
	  // Display's.
	  view.ConfirmButton.onClick.RemoveAllListeners();
	  view.CancelButton.onClick.RemoveAllListeners();
	  view.gameObject.SetActive(false);
	}
  }
}
