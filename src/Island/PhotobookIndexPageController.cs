/*
 * Shows the available characters across index pages, one character per panel, with as many
 * characters per page as there are panels. Init stores the buttons and data, creates one panel
 * controller per view and renders the first page. The previous and next buttons change pageIndex
 * and play a flip animation, and the page content refreshes only after it. Photo clicks from every
 * panel are forwarded through OnPhotoClicked.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using System;
using System.Collections.Generic;

namespace Alsanor.Adv5.Island {
	public class PhotobookIndexPageController : IDisposable {

		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		public PhotobookStateService PhotobookStateService { private get; set; }

		[Inject]
		public AudioService AudioService { private get; set; }

		/// <summary>
		/// Reset to a no-op handler in Init and RemoveNavigationListeners, so forwarding a click
		/// never invokes a null delegate.
		/// </summary>
		public event Action<string> OnPhotoClicked;

		private Button leftFlip;
		private Button rightFlip;
		private Dictionary<string, List<PhotoConfig>> availableCharacterPhotos;
		private PageFlipController pageFlipController;
		private CharacterPanelViewController[] panelController;
		/// <summary>
		/// Zero-based page number. It starts at 0 and is never reset by Init.
		/// </summary>
		private int pageIndex;

		public void Init(
			CharacterPanelView[] panelViews,
			Button previousButton,
			Button nextButton,
			Dictionary<string, List<PhotoConfig>> availableCharacterPhotos,
			PhotobookContentDownloader thumbnailDownloader,
			PageFlipController PageFlipController) {

			leftFlip = previousButton;
			rightFlip = nextButton;
			pageFlipController = PageFlipController;

			this.availableCharacterPhotos = availableCharacterPhotos;
			// Assigning a new handler drops any subscribers added earlier.
			OnPhotoClicked = (photoId) => { };

			AddNavigationListeners();
			AddPanelControllers(panelViews, thumbnailDownloader);
			UpdatePage();
		}

		private void AddNavigationListeners() {
			leftFlip.onClick.AddListener(GotoPreviousPage);
			rightFlip.onClick.AddListener(GotoNextPage);
		}

		private void GotoPreviousPage() {
			if (CanGoPrevious()) {
				// The index and buttons update at once, but UpdatePage runs only after the flip
				// animation completes.
				pageIndex--;
				UpdateNavigationButtons();
				AudioService.PlaySFX(AudioId.photobook_turn_page_left);
				pageFlipController.PlayPageAnimation(PageFlipController.FlipDirection.IndexToIndexBackwards)
					.ContinueWith(UpdatePage)
					.StartAndCatch();
			}
		}

		private void GotoNextPage() {
			if (CanGoNext()) {
				pageIndex++;
				UpdateNavigationButtons();
				AudioService.PlaySFX(AudioId.photobook_turn_page_right);
				pageFlipController.PlayPageAnimation(PageFlipController.FlipDirection.IndexToIndexForward)
					.ContinueWith(UpdatePage)
					.StartAndCatch();
			}
		}

		private void AddPanelControllers(CharacterPanelView[] panelViews, PhotobookContentDownloader thumbnailDownloader) {
			panelController = new CharacterPanelViewController[panelViews.Length];

			for (var i = 0; i < panelViews.Length; i++) {
				var view = InjectionFactory.Create<CharacterPanelViewController>(panelViews[i], thumbnailDownloader);
				panelController[i] = view;
				// Forwarding through the event means subscribers added after Init still receive
				// clicks from these panels.
				panelController[i].OnPhotoClicked += photoId => OnPhotoClicked(photoId);
			}
		}

		/// <summary>
		/// Characters fill panel slots in dictionary enumeration order. With 3 panels, page 1
		/// covers characters 3 to 5, placed in slots 0 to 2.
		/// </summary>
		public void UpdatePage() {
			int characterIndex = 0;
			int minLimit = panelController.Length * pageIndex;
			int maxLimit = panelController.Length * (pageIndex + 1);
			foreach (var charPhotos in availableCharacterPhotos) {
				if (minLimit <= characterIndex && characterIndex < maxLimit) {
					var locationIndex = characterIndex - minLimit;
					panelController[locationIndex].UpdateCharacterPanel(charPhotos.Key, charPhotos.Value);
				}

				characterIndex++;
			}

			// Slots beyond the last character are cleared with nulls. With 7 characters and 3
			// panels, page 2 puts character 6 in slot 0 and clears slots 1 and 2.
			for (int i = characterIndex; i < maxLimit; i++) {
				int locationIndex = i - minLimit;
				panelController[locationIndex].UpdateCharacterPanel(null, null);
			}

			UpdateNavigationButtons();
		}

		private void UpdateNavigationButtons() {
			// The previous button is hidden entirely on the first page.
			leftFlip.gameObject.SetActive(pageIndex != 0);

			leftFlip.interactable = CanGoPrevious();
			rightFlip.interactable = CanGoNext();
		}

		private bool CanGoNext() {
			// The page count is the character count divided by the panel count, rounded up. With 7
			// characters and 3 panels there are 3 pages, so next is allowed while pageIndex is
			// below 2.
			return pageIndex < Mathf.CeilToInt((float) availableCharacterPhotos.Count / panelController.Length) - 1;
		}

		private bool CanGoPrevious() {
			return pageIndex > 0;
		}

		public void Dispose() {
			panelController.ForEach((characterController) => characterController.SafeDispose());
			RemoveNavigationListeners();
		}

		private void RemoveNavigationListeners() {
			OnPhotoClicked = (photoId) => { };
			leftFlip.onClick.RemoveAllListeners();
			rightFlip.onClick.RemoveAllListeners();
		}

	}
}
