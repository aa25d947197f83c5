/*
 * Fills an error popup from an exception. It builds a user-and-version line, and takes the
 * localised title, body and button text from the exception type and the app environment. A touch
 * on the reload button loads the hard-reload scene in Single mode, which replaces the loaded
 * scenes. Show must be called after the injected services are set.
 */
namespace Alsanor.Adv5.Error {
	using System;
	using UnityEngine;
	using Services;
	using NLog;
	using UnityEngine.EventSystems;
	using UnityEngine.SceneManagement;
	using UnityEngine.UI;
	using TMPro;
	using Coroutines;
	using Adv5.Core;

	public class ErrorPopup : MonoBehaviour {
		public TouchInteractionReceiver ReloadButton;
		public TextMeshProUGUI ReloadButtonText;
		public TextMeshProUGUI UserIdText;
		public TextMeshProUGUI TitleText;
		public TextMeshProUGUI MessageBodyText;
		[Inject] public SceneLoader SceneLoader { get; set; }
		[Inject] public LocalisationService LocalisationService { get; set; }
		[Inject] public ClientConfigService ClientConfigService { get; set; }
		readonly Log Log = Log.Logger<ErrorPopup>();

		public void Show( Exception exception ) {
			// Stays "unknown" when there is no authentication object or it has no user context.
			var sbsUserId = "unknown";
			var authentication = Alsanor.Services.SBS.Authentication;
			if ( authentication != null && authentication.GetUserContext() != null ) {
				sbsUserId = authentication.GetUserContext().user_id;
			}
			UserIdText.text = $"sbs user: {sbsUserId}";
			SetPopupText( exception );
			var clientConfig = ParseClientConfig();
			// The version and build number come from the client config JSON in Resources, and the
			// version code comes from ClientConfigService.
			UserIdText.text += $"     version: {clientConfig.ClientVersion} ({ClientConfigService.GetAndroidVersionCode()}, build {clientConfig.BuildNumber})";

			// Each Show call adds another subscription to the pointer-down action.
			ReloadButton.OnPointerDownAction += OnReloadTouched;
		}

		private void OnReloadTouched( PointerEventData eventData ) {
			Coroutines.Start( SceneLoader.Load<Adv5.HardReload.HardReloadController>( typeof(Adv5.HardReload.HardReloadRoot), LoadSceneMode.Single ) );
		}

		private void SetPopupText( Exception exception ) {
			TitleText.text = GetTitleText( exception );
			ReloadButtonText.text = GetButtonText( exception );
			MessageBodyText.SetText(GetBodyText(exception));
			MessageBodyText.SetTextInternal(GetBodyText(exception));
			var bodyLayout = MessageBodyText.GetComponent<LayoutElement>();
			// The preferred height follows the rendered text height, so the layout grows with the
			// message.
			bodyLayout.preferredHeight = MessageBodyText.GetRenderedValues().y;
		}

		private ClientConfig ParseClientConfig() {
			var configAsset = Resources.Load( "config/client" ) as TextAsset;
			return Alsanor.Foundation.Json.JSON.Deserialize<ClientConfig>( configAsset.text );
		}
		
		private string GetTitleText( Exception exception ) {
			var result = LocalisationService.TryGetText( "alert.something_went_wrong.title", "Error" );
			// A CustomException's own title key takes the place of the generic title. TryGetText
			// falls back to "Error" when the key cannot be resolved.
			if ( exception is CustomException ) {
				var customException = exception as CustomException;
				result = LocalisationService.TryGetText( customException.ExceptionTitleLocaKey, "Error" );
			}
			return result;
		}

		private string GetBodyText( Exception exception ) {
			var result = string.Empty;
			// There are four cases. A CustomException on CI gets its localised message in bold,
			// falling back to the exception message, plus the stack trace. A CustomException
			// elsewhere gets only its localised message. Any other exception on CI gets the raw
			// message and stack trace. Any other exception elsewhere gets the generic description.
			if ( exception is CustomException ) {
				var customException = exception as CustomException;
				if ( AppEnvironment.GetCurrent() == AppEnvironment.CI ) {
					result = $"<b>{LocalisationService.TryGetText(customException.ExceptionMessageLocaKey, exception.Message)}</b>\n{exception.StackTrace}";
				} else {
					result = LocalisationService.GetText( customException.ExceptionMessageLocaKey );
				}
			} else if ( AppEnvironment.GetCurrent() == AppEnvironment.CI ) {
				result = $"<b>{exception.Message}</b>\n{exception.StackTrace}";
			} else {
				result = LocalisationService.GetText( "alert.something_went_wrong.desc" );
			}
			return result;
		}

		private string GetButtonText( Exception exception ) {
			var result = LocalisationService.TryGetText( "popup.error.button", "Reload" );
			// Same pattern as the title: the CustomException button key takes the place of the
			// default, and the fallback is "Reload".
			if ( exception is CustomException ) {
				var customException = exception as CustomException;
				result = LocalisationService.TryGetText( customException.ExceptionButtonLocaKey, "Reload" );
			}
			return result;
		}

		private void Reload() {
			Log.Debug( "trigger reload browser" );
		}
	}
}
