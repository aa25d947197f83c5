/*
 * Runs the language picker popup. Init wires the confirm and close buttons, sets the texts, builds
 * one cloned view per supported language and shows the popup; scrolling is turned back on only
 * after Display finishes. Views are inserted into the scroll content sorted by localized name, the
 * current language is highlighted, and the list scrolls to it. A click highlights only that view
 * and records its ISO code, or clears the choice for the current language. Confirm then either
 * closes the popup or runs the update-and-reload command, and Dispose destroys the views.
 */
using System;
using Alsanor.Coroutines;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Settings
{
	public class LanguageSelectionPopupController : PopupSceneController<LanguageSelectionPopupController, LanguageSelectionPopupRoot>
	{
		private List<LanguageView> languageViews;

		private string selectedLanguageIsoCode;

		public override IEnumerator Init()
		{
			// An empty code means "no change", which makes OnConfirmClick just close the popup.
			selectedLanguageIsoCode = string.Empty;
			SceneRoot.ScrollRect.enabled = false;
			SceneRoot.ConfirmButton.onClick.AddListener(OnConfirmClick);
			SceneRoot.CloseButton.onClick.AddListener(OnCloseAction);
			SceneRoot.ConfirmButtonText.text = LocalisationService.GetText("popup.settings.confirm");
			SceneRoot.Description.text = LocalisationService.GetText("popup.settings.language.description");

			InitLanguageViews();
			return Display().ContinueWith(() => SceneRoot.ScrollRect.enabled = true);
		}
	
		private void InitLanguageViews()
		{
			SceneRoot.gameObject.SetActive(true);
			// The prefab stays inactive and serves only as the template for the clones.
			SceneRoot.LanguagePrefab.gameObject.SetActive(false);
			languageViews = new List<LanguageView>();

			// Stays 0, the first language, if no language matches the current one.
			int currentLanguageViewIndex = 0;
			for(int i = 0; i < SupportedLanguages.Languages.Length; i++)
			{
				LanguageView languageView = SceneRoot.LanguagePrefab.Clone(SceneRoot.ScrollRect.viewport, true, false);
				languageView.Text.text = LocalisationService.GetText(SupportedLanguages.Languages[i].ToTextkey());
				// Copied to a local so each click lambda captures its own language instead of the
				// shared loop variable i.
				var currentLanguage = SupportedLanguages.Languages[i];
				languageView.Button.onClick.AddListener(()=>OnLanguageClick(languageView, currentLanguage));

				bool isCurrentLanguage = IsCurrentLanguage(SupportedLanguages.Languages[i]);
				SetLanguageViewSelected(languageView, isCurrentLanguage);
				if(isCurrentLanguage)
				{
					currentLanguageViewIndex = i;
				}

				languageViews.Add(languageView);
				
				// Sorted insertion makes the child order differ from the languageViews order;
				// currentLanguageViewIndex indexes languageViews.
				languageView.transform.SetParentSortedInHierarchy(SceneRoot.ScrollRect.content, SortingFunc);
			}

			FocusOnSelectedLanguage(currentLanguageViewIndex);
		}

		public override void Dispose()
		{
			base.Dispose();
			for (int i = 0; i < languageViews.Count; i++)
			{
				// Unity's null check also skips views whose objects were already destroyed.
				if (languageViews[i] != null)
				{
					languageViews[i].Button.onClick.RemoveAllListeners();
					UnityEngine.Object.Destroy(languageViews[i].gameObject);
				}
			}
		}

		protected override void OnCloseAction()
		{
			Dispose();
			Hide();
		}

		private bool IsCurrentLanguage(AlsanorSystemLanguage language)
		{
			return LocalisationService.CurrentLanguage == language;
		}

		private void OnLanguageClick(LanguageView viewClicked, AlsanorSystemLanguage language)
		{
			languageViews.ForEach(view => SetLanguageViewSelected(view, view == viewClicked));
			// Clicking the current language clears the choice, so Confirm only closes the popup.
			selectedLanguageIsoCode = IsCurrentLanguage(language) ? string.Empty : language.ToIsoCode();
		}

		private void OnConfirmClick()
		{
			if(selectedLanguageIsoCode.IsNullOrEmpty())
			{
				OnCloseAction();
			}
			else
			{
				InjectionFactory.Create<UpdateLanguageAndReloadCommand>(selectedLanguageIsoCode).Execute();
			}
		}

		private void SetLanguageViewSelected(LanguageView view, bool isSelected)
		{
			view.Text.color = isSelected ? SceneRoot.SelectedLanguageColor : SceneRoot.DefaultLanguageColor;
			view.Icon.enabled = isSelected;
		}

		private void FocusOnSelectedLanguage(int slectedViewIndex)
		{
			// Forces a layout pass so content size and view positions are current before they are
			// read.
			UnityEngine.Canvas.ForceUpdateCanvases();
			var localPosition = SceneRoot.ScrollRect.content.localPosition;
			// Half the content's overflow beyond the scroll rect: content 1000 high in a 400 high
			// rect gives 300, so y is clamped to -300..300.
			float range = (SceneRoot.ScrollRect.content.sizeDelta.y - SceneRoot.ScrollRect.GetComponent<UnityEngine.RectTransform>().sizeDelta.y) / 2f;
			localPosition.y = UnityEngine.Mathf.Clamp(-languageViews[slectedViewIndex].transform.localPosition.y, -range, range);
			SceneRoot.ScrollRect.content.localPosition = localPosition;
		}	

		/// <summary>
		/// Returns false when a has no LanguageView and true when only b lacks one; otherwise true
		/// when a's label sorts after b's, ignoring case.
		/// </summary>
		private bool SortingFunc(UnityEngine.Transform trans1, UnityEngine.Transform trans2)
		{
			var a = trans1.GetComponent<LanguageView>();
			var b = trans2.GetComponent<LanguageView>();		
			if(a == null)
			{
				return false;
			}
			if(b == null)
			{
				return true;
			}
			return String.Compare(a.Text.text, b.Text.text, StringComparison.InvariantCultureIgnoreCase) > 0;
		}
	}
}
