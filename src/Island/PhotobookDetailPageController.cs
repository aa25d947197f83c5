/*
 * Runs the photobook detail page for one selected photo. Init wires a character panel whose photo
 * clicks call ShowPhoto. LoadPuzzleScene loads the puzzle scene additively and stores its
 * controller, which InitPuzzle needs before any photo is selected. OpenDetailPage and ShowPhoto
 * both go through UpdateSelectedPhoto. That method reloads the photo's config and state, texts,
 * state layout, card counter and puzzle photo, and AnimateSelectedPhoto then moves the panel
 * selection. OnIndexPageButton disposes the page state and flips back to the index.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Puzzle;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Alsanor.Adv5.Island {
	public class PhotobookDetailPageController : IDisposable {

		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		public PhotobookStateService PhotobookStateService { private get; set; }

		[Inject]
		public PhotoConfigService PhotoConfigService { private get; set; }

		[Inject]
		public SceneStateService SceneStateService { private get; set; }

		[Inject]
		public LocalisationService LocalisationService { private get; set; }

		[Inject]
		public AudioService AudioService { private get; set; }

		[Inject]
		public SceneLoader SceneLoader { private get; set; }

		/// <summary>
		/// Set each time a different photo is selected, and it picks which layout UpdateDetailPage
		/// applies.
		/// </summary>
		public PhotobookStateService.PhotoState CurrentPhotoState { get; private set; }

		private PhotobookDetailPageView view;
		private CharacterPanelViewController characterController;
		private PuzzleController puzzleController;
		private PhotobookContentDownloader contentDownloader;
		/// <summary>
		/// An empty string means nothing is selected. Dispose resets both ids so that reopening the
		/// same photo is not skipped by the check in UpdateSelectedPhoto.
		/// </summary>
		private string selectedCharacterId = string.Empty;
		private string selectedPhotoId = string.Empty;
		private PhotoConfig photoConfig;
		private PageFlipController pageFlip;
		/// <summary>
		/// The pending download-and-init chain for the puzzle photo, replaced on every selection.
		/// </summary>
		private Future<object> loadingFuture;
		private Action closeAction;
		private Action showStarboxAction;

		/// <summary>
		/// Must run before any other method, because they all use view and characterController set
		/// here.
		/// </summary>
		public void Init(
			PhotobookDetailPageView detailPageView,
			PhotobookContentDownloader contentDownloader,
			PageFlipController PageFlip,
			Action CloseAction,
			Action ShowStarboxAction
			) {
			view = detailPageView;
			closeAction = CloseAction;
			showStarboxAction = ShowStarboxAction;
			this.contentDownloader = contentDownloader;
			pageFlip = PageFlip;
			characterController = InjectionFactory.Create<CharacterPanelViewController>(view.CharacterPanelView, contentDownloader);
			characterController.HideCharacterName();
			characterController.OnPhotoClicked += ShowPhoto;
		}

		/// <summary>
		/// The continuation stores the scene's controller. This must finish before a photo is
		/// selected, because InitPuzzle calls Init on it.
		/// </summary>
		public IEnumerator LoadPuzzleScene() {
			return SceneLoader.Load<PuzzleController>(typeof(PuzzleRoot), LoadSceneMode.Additive, true)
				.ContinueWith(
					controller => puzzleController = controller
				);
		}

		/// <summary>
		/// Clears the selection and removes the button listeners that OpenDetailPage added, so the
		/// next open starts fresh.
		/// </summary>
		public void Dispose() {
			selectedCharacterId = string.Empty;
			selectedPhotoId = string.Empty;
			characterController.SafeDispose();
			puzzleController.Cleanup();
			loadingFuture.SafeDispose();
			RemoveListeners();
		}

		/// <summary>
		/// The character is derived from the photo, and its panel is filled with that character's
		/// available photos before the photo is selected. The selection animation starts after a
		/// 0.5 second delay.
		/// </summary>
		public void OpenDetailPage(string photoId) {
			selectedCharacterId = PhotoConfigService.GetCharacterIdFromPhoto(photoId);
			characterController.UpdateCharacterPanel(selectedCharacterId, PhotoConfigService.AvailablePhotoConfigs[selectedCharacterId]);
			AudioService.PlaySFX(AudioId.photobook_turn_page_right);
			// Paired with RemoveListeners in Dispose, so each open/close cycle adds the handlers
			// once.
			AddListeners();
			UpdateSelectedPhoto(photoId);
			AnimateSelectedPhoto(0.5f);
		}

		private void AddListeners() {
			view.OpenStarboxButton.onClick.AddListener(OnOpenStarboxButton);
			view.IndexPageButton.onClick.AddListener(OnIndexPageButton);
		}

		private void RemoveListeners() {
			// RemoveAllListeners clears every runtime listener on these buttons, not only the ones
			// added here.
			view.OpenStarboxButton.onClick.RemoveAllListeners();
			view.IndexPageButton.onClick.RemoveAllListeners();
		}

		private void ShowPhoto(string photoID) {
			UpdateSelectedPhoto(photoID);
			AnimateSelectedPhoto();
		}

		private void UpdateSelectedPhoto(string photoID) {
			// Selecting the current photo again skips the reload. ShowPhoto still replays the
			// selection animation.
			if (photoID == selectedPhotoId) {
				return;
			}

			selectedPhotoId = photoID;
			photoConfig = PhotoConfigService.GetConfig(selectedPhotoId);
			CurrentPhotoState = PhotobookStateService.GetPhotoState(selectedPhotoId);
			// InitTexts runs before UpdateDetailPage because SetStateCollectionComplete overwrites
			// the description text it sets.
			InitTexts();
			UpdateDetailPage();
			UpdateCollectionProgress();
			// Runs after UpdateDetailPage, so the loading panel is already shown and reset before
			// the download starts reporting progress.
			InitPuzzle();
		}

		private void UpdateDetailPage() {
			// Only these three states are handled; any other value throws.
			switch (CurrentPhotoState) {
				case PhotobookStateService.PhotoState.PuzzleCompleted:
					SetStatePuzzleSolved();
					break;
				case PhotobookStateService.PhotoState.CollectionCompleted:
					SetStateCollectionComplete();
					break;
				case PhotobookStateService.PhotoState.CollectionInProgress:
					SetStateWorkInProgress();
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void InitPuzzle() {
			// The previous puzzle and any pending download are released before the new photo is
			// requested.
			puzzleController.SafeDispose();
			loadingFuture.SafeDispose();

			loadingFuture = contentDownloader.GetCharacterPhoto(selectedPhotoId, view.LoadingProgress)
				.ContinueWith(sprite => {
					puzzleController.Init(sprite, photoConfig);
				})
				.ContinueWith(() => {
					// Once the sprite has been handed to the puzzle, the loading panel is hidden.
					view.LoadingProgress.transform.parent.gameObject.SetActive(false);
				}).Start();
		}

		/// <summary>
		/// Shows the starbox button and requirements with a fully desaturated reward icon and no
		/// rays. Hides the title, story and loading panel.
		/// </summary>
		private void SetStateWorkInProgress() {
			view.StarboxImage.gameObject.SetActive(true);
			view.OpenStarboxButton.gameObject.SetActive(true);

			view.RightBackgroundContainer.SetActive(true);
			view.PhotobookRequirementsView.gameObject.SetActive(true);
			view.RewardContainer.SetActive(true);
			view.RewardsIcon.desaturation = 1;
			view.RewardRays.gameObject.SetActive(false);

			view.PhotoName.gameObject.SetActive(false);
			view.CharacterStory.gameObject.SetActive(false);

			view.LoadingProgress.transform.parent.gameObject.SetActive(false);
		}

		private void SetStateCollectionComplete() {
			// Shown with fill 0, so the photo download started by InitPuzzle fills it from empty.
			view.LoadingProgress.transform.parent.gameObject.SetActive(true);
			view.LoadingProgress.fillAmount = 0;

			view.StarboxImage.gameObject.SetActive(false);
			view.OpenStarboxButton.gameObject.SetActive(false);
			// Desaturation 0 shows the reward icon in full colour, with rays, once the cards are
			// collected.
			view.RewardsIcon.desaturation = 0;
			view.RewardRays.gameObject.SetActive(true);


			view.RightBackgroundContainer.SetActive(true);
			view.PhotobookRequirementsView.DescriptionText.text = LocalisationService.GetText("popup.photobook.photo_complete");
			view.PhotobookRequirementsView.gameObject.SetActive(true);
			view.RewardContainer.SetActive(true);

			view.PhotoName.gameObject.SetActive(false);
			view.CharacterStory.gameObject.SetActive(false);
		}

		private void SetStatePuzzleSolved() {
			view.LoadingProgress.transform.parent.gameObject.SetActive(true);
			view.LoadingProgress.fillAmount = 0;

			view.StarboxImage.gameObject.SetActive(false);
			view.OpenStarboxButton.gameObject.SetActive(false);

			// A solved puzzle hides the requirements and rewards and shows the localised title and
			// story instead.
			view.RightBackgroundContainer.SetActive(false);
			view.PhotobookRequirementsView.gameObject.SetActive(false);
			view.RewardContainer.SetActive(false);

			view.CharacterStoryText.text = LocalisationService.GetPhotobookDescription(selectedPhotoId);
			view.PhotoName.text = LocalisationService.GetPhotobookTitle(selectedPhotoId);
			view.PhotoName.gameObject.SetActive(true);
			view.CharacterStory.gameObject.SetActive(true);

		}

		private void InitTexts() {
			view.PhotobookRequirementsView.TitleText.text = LocalisationService.GetText("popup.photobook.requirements");
			view.PhotobookRequirementsView.DescriptionText.text = LocalisationService.GetText("popup.photobook.photo_incomplete");
			view.RewardsText.text = LocalisationService.GetText("popup.photobook.rewards");
			view.OpenStarboxLabel.text = LocalisationService.GetText("popup.photobook.open_button");
			// Copies the name the character panel displays, which UpdateCharacterPanel filled in
			// OpenDetailPage.
			view.CharacterName.text = view.CharacterPanelView.CharacterName.text;
		}

		/// <summary>
		/// Refreshes available photos for the latest chapter and re-renders the panel, then
		/// switches to the solved layout. CurrentPhotoState is left unchanged.
		/// </summary>
		public void OnClaimPuzzleReward() {
			PhotoConfigService.UpdateAvailablePhotoConfigs(SceneStateService.GetLatestChapterNumber());
			characterController.UpdateCharacterPanel(selectedCharacterId, PhotoConfigService.AvailablePhotoConfigs[selectedCharacterId]);
			UpdateCollectionProgress();
			SetStatePuzzleSolved();
			AnimateSelectedPhoto();
		}

		public void OnIndexPageButton() {
			// Disposing first clears the selection and listeners before the close callback and the
			// flip animation run.
			Dispose();
			closeAction();
			AudioService.PlaySFX(AudioId.photobook_turn_page_left);
			pageFlip.PlayPageAnimation(PageFlipController.FlipDirection.DetailToIndex)
				.StartAndCatch();

		}

		private void OnOpenStarboxButton() {
			showStarboxAction();
			InjectionFactory.Create<PhotobookTrackingCommand>(TrackingId.Photobook, TrackingValues.Photobook.OpenBoxes, selectedPhotoId)
				.Execute();
		}

		private void AnimateSelectedPhoto(float delay = 0) {
			var characterPhotoConfigs = PhotoConfigService.AvailablePhotoConfigs[selectedCharacterId];
			// FindIndex yields -1 when the photo is not in the character's list, and that value is
			// passed on unchanged.
			var selectedIndex = characterPhotoConfigs.FindIndex(config => config.PhotoId == selectedPhotoId);
			characterController.AnimateSelection(selectedIndex, delay);
		}

		private void UpdateCollectionProgress() {
			var photo = PhotoConfigService.GetConfig(selectedPhotoId);
			var isCollectionDone = PhotobookStateService.IsCardCollectionCompleted(selectedPhotoId);

			var requiredCards = photo.CardsRequired;
			// Once the collection is done, the counter shows the requirement on both sides, e.g. 5
			// required gives "5/5", whatever CollectedCards holds.
			var collectedCards = isCollectionDone ? requiredCards : PhotobookStateService.CollectedCards;

			view.PhotobookRequirementsView.RequirementCounterText.color = isCollectionDone ? view.CharacterPanelView.CollectionComplete : view.CharacterPanelView.CollectionInProgress;
			view.PhotobookRequirementsView.RequirementCounterText.text = $"{collectedCards}/{requiredCards}";
			// The checkmark needs at least one card, so a photo requiring 0 cards never shows it.
			view.PhotobookRequirementsView.RequirementCheckmark.gameObject.SetActive(collectedCards > 0 && collectedCards == requiredCards);

			var sequence = DOTween.Sequence();
			sequence.AppendCallback(() => {
				// Resetting inside the sequence makes every refresh animate from empty.
				view.RequirementProgress.fillAmount = 0;
			});
			//The Animation for the counter text does not work without this
			sequence.AppendInterval(0.01f);
			// The bar tweens to the collected ratio over one second, e.g. 3 of 5 cards gives 0.6.
			sequence.Append(view.RequirementProgress.DOFillAmount((float) collectedCards / requiredCards, 1));
			sequence.Play();
		}

	}
}
