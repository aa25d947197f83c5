/*
 * Fills the character panel for one character. UpdateCharacterPanel sets the name at once, then
 * waits for the thumbnail downloads before it lays out the photo slots. Each photo maps to a slot
 * by its list position and gets one of four looks from PhotobookStateService, and any slots left
 * over are hidden. Clickable slots raise OnPhotoClicked with their photo id. The injected services
 * must be set before UpdateCharacterPanel runs, and Dispose drops the pending thumbnail wait and
 * clears the slot listeners.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using NLog;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island {

    public class CharacterPanelViewController : IDisposable {

        /// <summary>
        /// Initialised with an empty delegate so it can be raised without a null check.
        /// </summary>
        public event Action<string> OnPhotoClicked = delegate { };
        readonly Log Log = Log.Logger<CharacterPanelViewController>();
        /// <summary>
        /// Pending wait for thumbnails, which is disposed and replaced on every
        /// UpdateCharacterPanel call.
        /// </summary>
        Future thumbnailFuture;
        const float SelectionTweenTime = 0.2f;
        readonly CharacterPanelView view;
        readonly PhotobookContentDownloader thumbnailDownloader;

        public CharacterPanelViewController(CharacterPanelView view, PhotobookContentDownloader thumbnailDownloader) {
            this.view = view;
            this.thumbnailDownloader = thumbnailDownloader;
            // Every slot starts hidden and unclickable until the first photo layout runs.
            view.CharacterImages.ForEach(SetStateHidden);
        }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public PhotobookStateService PhotobookStateService { private get; set; }

        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        public void HideCharacterName(){
            view.CharacterName.gameObject.SetActive(false);
        }

        /// <summary>
        /// The name changes immediately, but the slots wait until AwaitThumbnails completes, so
        /// that solved photos can take their sprite from the downloader.
        /// </summary>
        public void UpdateCharacterPanel(string characterId, List<PhotoConfig> characterPhotos){
            SetupCharacterPanelBasicInformations(characterId);
            thumbnailFuture.SafeDispose();
            thumbnailFuture = thumbnailDownloader.AwaitThumbnails()
                .ContinueWith(() => SetupCharacterPhotos(characterPhotos))
                .StartAndCatch();
        }

        void SetupCharacterPanelBasicInformations(string characterId) {
            // A null or empty id shows the localised not-available text in the unknown colour
            // instead of a character name.
            var isCharacterUnkown = string.IsNullOrEmpty(characterId);
            view.CharacterName.color = isCharacterUnkown ? view.CharacterUnknown : view.CharacterAvailable;
            view.CharacterName.text = isCharacterUnkown ? LocalisationService.GetText("popup.photobook.character_na") : LocalisationService.GetFullCharacterName(characterId);
        }

        void SetupCharacterPhotos(List<PhotoConfig> characterPhotos) {
            var index = 0;
            // Positions and listeners are cleared before the rebuild; without this, repeated
            // updates would stack click handlers on the same buttons.
            ResetSelection();
            RemoveCharacterPhotosButtonListener();

            if (characterPhotos != null) {
                foreach (var character in characterPhotos) {
                    // Each listener closure captures this local photo id.
                    var photoId = character.PhotoId;
                    var isCollectionComplete = PhotobookStateService.IsCardCollectionCompleted(character.PhotoId);
                    var isPuzzleSolved = PhotobookStateService.IsPuzzleCompleted(character.PhotoId);
                    // A photo counts as in progress only when it is the state service's
                    // CurrentPhoto.
                    var isPuzzleInProgress = PhotobookStateService.CurrentPhoto != null && character.PhotoId == PhotobookStateService.CurrentPhoto.PhotoId;

                    // The checks run in order: the current unfinished photo, then a full
                    // collection with the puzzle still open, then solved. Anything else is locked,
                    // including a solved puzzle whose collection is not complete. For example, 3
                    // collected cards on the current photo with 5 required shows "3/5" with the
                    // glow.
                    if (isPuzzleInProgress && !isCollectionComplete && !isPuzzleSolved) {
                        SetStateWorkInProgress(view.CharacterImages[index], $"{PhotobookStateService.CollectedCards}/{character.CardsRequired}");
                        view.CharacterImages[index].Button.onClick.AddListener(() => { OnPhotoClicked(photoId); });
                    }
                    else if (isCollectionComplete && !isPuzzleSolved) {
                        // Shows required over required, for example "5/5", in the complete colour.
                        SetStateCollectionComplete(view.CharacterImages[index], $"{character.CardsRequired}/{character.CardsRequired}");
                        view.CharacterImages[index].Button.onClick.AddListener(() => { OnPhotoClicked(photoId); });
                    }
                    else if (isCollectionComplete && isPuzzleSolved) {
                        var thumbnail = thumbnailDownloader.GetThumbnail(character.PhotoId);

                        // A missing thumbnail is only logged. The slot still shows as solved, with
                        // whatever sprite ImageAvailable already held.
                        if (thumbnail == null) {
                            Log.Warn("Could not load thumbnail '{0}' for character '{1}'", character.PhotoId,
                                character.CharacterId);
                        }
                        SetStatePuzzleSolved(view.CharacterImages[index], thumbnail);
                        view.CharacterImages[index].Button.onClick.AddListener(() => { OnPhotoClicked(photoId); });
                    }
                    else {
                        SetStateCharacterLocked(view.CharacterImages[index]);
                    }
                    index++;
                }
            }
            // Slots after the last photo are hidden and made unclickable; with a null list, this
            // applies to every slot.
            for (var i = index; i < view.CharacterImages.Length; i++) {
                SetStateHidden(view.CharacterImages[i]);
                view.CharacterImages[i].Button.onClick.RemoveAllListeners();
            }
        }

        /// <summary>
        /// Tweens the slot at selectedIndex up to a local Y of 25 and every other slot to 0,
        /// starting after delay seconds. An index outside the slot range lowers all slots.
        /// </summary>
        public void AnimateSelection(int selectedIndex, float delay) {
            for (var index = 0; index < view.CharacterImages.Length; index++) {
                var moveTo = selectedIndex == index ? 25 : 0;
                view.CharacterImages[index].ImageCharacterCards.transform.DOLocalMoveY(moveTo, SelectionTweenTime).SetDelay(delay);
                // Solved slots move through the parent of ImageAvailable, which is the object the
                // state methods toggle.
                view.CharacterImages[index].ImageAvailable.transform.parent.transform.DOLocalMoveY(moveTo, SelectionTweenTime).SetDelay(delay);
            }
        }

        /// <summary>
        /// Snaps positions straight to zero with no tween, so a rebuilt panel starts with no slot
        /// raised.
        /// </summary>
        void ResetSelection() {
            foreach (var image in view.CharacterImages) {
                image.ImageCharacterCards.transform.localPosition = Vector3.zero;
                image.ImageAvailable.transform.parent.transform.localPosition = Vector3.zero;
            }
        }

        void RemoveCharacterPhotosButtonListener() { view.CharacterImages.ForEach( image => { image.Button.onClick.RemoveAllListeners(); }); }

        /// <summary>
        /// Each SetState method sets every element of the slot explicitly, so a slot can switch
        /// correctly from any earlier state.
        /// </summary>
        void SetStateWorkInProgress(CharacterImageView imageView, string amount) {
            imageView.ImageCharacterCards.gameObject.SetActive(true);
            imageView.ImageLocked.gameObject.SetActive(false);
            imageView.ImageAvailable.transform.parent.gameObject.SetActive(false);
            imageView.Amount.color = view.CollectionInProgress;
            imageView.Amount.text = amount;
            imageView.Amount.gameObject.SetActive(true);
            // Only the in-progress state turns the glow on; every other state turns it off.
            imageView.Glow.color = view.ActiveCollection;
            imageView.Glow.gameObject.SetActive(true);
            imageView.Button.interactable = true;
        }

        void SetStateCollectionComplete(CharacterImageView imageView, string amount) {
            imageView.ImageCharacterCards.gameObject.SetActive(true);
            imageView.Glow.gameObject.SetActive(false);
            imageView.ImageLocked.gameObject.SetActive(false);
            imageView.ImageAvailable.transform.parent.gameObject.SetActive(false);
            imageView.Amount.color = view.CollectionComplete;
            imageView.Amount.text = amount;
            imageView.Amount.gameObject.SetActive(true);
            imageView.Button.interactable = true;
        }

        void SetStatePuzzleSolved(CharacterImageView imageView, Sprite sprite) {
            imageView.ImageCharacterCards.gameObject.SetActive(false);
            imageView.Glow.gameObject.SetActive(false);
            imageView.ImageLocked.gameObject.SetActive(false);
            if (sprite != null){
                imageView.ImageAvailable.sprite = sprite;
            }
            imageView.ImageAvailable.transform.parent.gameObject.SetActive(true);
            imageView.Amount.gameObject.SetActive(false);
            imageView.Button.interactable = true;
        }

        /// <summary>
        /// Locked slots show the lock image but cannot be clicked; hidden slots show nothing at
        /// all.
        /// </summary>
        void SetStateCharacterLocked(CharacterImageView imageView) {
            imageView.ImageCharacterCards.gameObject.SetActive(false);
            imageView.Glow.gameObject.SetActive(false);
            imageView.ImageLocked.gameObject.SetActive(true);
            imageView.ImageAvailable.transform.parent.gameObject.SetActive(false);
            imageView.Amount.gameObject.SetActive(false);
            imageView.Button.interactable = false;
        }

        void SetStateHidden(CharacterImageView imageView) {
            imageView.ImageCharacterCards.gameObject.SetActive(false);
            imageView.Glow.gameObject.SetActive(false);
            imageView.ImageLocked.gameObject.SetActive(false);
            imageView.ImageAvailable.transform.parent.gameObject.SetActive(false);
            imageView.Amount.gameObject.SetActive(false);
            imageView.Button.interactable = false;
        }

        /// <summary>
        /// Safe to call more than once: it disposes the pending future and strips all slot
        /// listeners.
        /// </summary>
        public void Dispose() {
            thumbnailFuture.SafeDispose();
            RemoveCharacterPhotosButtonListener();
        }
    }
}
