/*
 * Tracks photobook progress: the player collects cards toward one current photo, a full set turns
 * that photo into an unfinished puzzle, and finishing the puzzle moves it to the completed list.
 * PhotobookState holds the persisted lists and the card count, while CurrentPhoto caches the
 * config for CurrentPhotoId and is cleared with it. Init must be called first. When no photo is in
 * progress, the next one comes from FirstPhotos, then OtherPhotos, skipping any above the latest
 * reached chapter or already collected. GetMaximumDroppingCards caps card drops and returns zero
 * until the player's total stars reach a threshold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Data;
using Alsanor.Adv5.Island;

namespace Alsanor.Adv5.Services
{
    public class PhotobookStateService
    {
        private readonly Log Log = Log.Logger<PhotobookStateService>();
        private PhotobookState photobookState;
        /// <summary>
        /// Stages a photo passes through, in this order; GetPhotoState maps a photo id to one of
        /// them.
        /// </summary>
        public enum PhotoState
        {
            CollectionInProgress,
            CollectionCompleted,
            PuzzleCompleted
        }

        public PhotobookStateService() { }

        [Inject]
        public InjectionFactory InjectionFactory { get; set; }
        [Inject]
        public PhotoConfigService PhotoConfigService { private get; set; }
        [Inject]
        public SceneStateService SceneStateService { private get; set; }
        [Inject]
        public ConstantsConfigService ConstantsConfigService { private get; set; }

        public PhotoConfig CurrentPhoto { get; private set; }
        public int CollectedCards => photobookState.CollectedCards;
        public int UnfinishedPuzzles => photobookState.Puzzles.Count;
        public int CompletedPhotos => photobookState.CompletedPhotos.Count;

        public void Init(PhotobookState state)
        {
            photobookState = state;
            // Rebuilds the cached config from the saved id; whether CurrentPhoto is null after
            // loading depends on what GetConfig returns for that id.
            CurrentPhoto = PhotoConfigService.GetConfig(photobookState.CurrentPhotoId);
        }

        public bool IsPhotobookAccessable()
        {
            // True once anything exists: a finished photo, an unfinished puzzle, or at least one
            // card toward the current photo.
            return photobookState.CompletedPhotos.Any() || photobookState.Puzzles.Any() ||
                                      photobookState.CollectedCards > 0;
        }

        public PhotoConfig PickPhotoConfig()
        {
            if (CurrentPhoto != null)
            {
                return CurrentPhoto;
            }

            return GetNextPhotoConfig();
        }

        public void IncreaseCards(PhotoConfig photoConfig)
        {
            // With no photo in progress, the passed config becomes the current photo and the count
            // restarts at zero before this card is added.
            if (CurrentPhoto == null)
            {
                InitCardCollection(photoConfig);
            }
            photobookState.CollectedCards += 1;

            // Reaching the required count moves the photo into Puzzles and resets CurrentPhoto and
            // the count. For example, with CardsRequired 3, the third card makes the count 3 and
            // completes the set, and the count drops back to 0. A photo needing one card therefore
            // reaches the check below with a count of 0.
            if (photobookState.CollectedCards >= CurrentPhoto.CardsRequired)
            {
                CompleteCardCollection();
            }

            // Sends the unlock tracking event only for the first card of a photo.
            if (photobookState.CollectedCards == 1)
            {
                InjectionFactory.Create<PhotobookTrackingCommand>(TrackingId.Photobook, TrackingValues.Photobook.Unlock, CurrentPhoto.PhotoId).Execute();
            }
        }

        public bool IsCardCollectionCompleted(string photoId)
        {
            // A collection counts as complete once the photo is in Puzzles or in CompletedPhotos,
            // so finishing the puzzle keeps this true.
            return IsPuzzleCompleted(photoId) || photobookState.Puzzles.Contains(photoId);
        }

        public bool IsPuzzleCompleted(string photoId)
        {
            return photobookState.CompletedPhotos.Contains(photoId);
        }

        public int GetMaximumDroppingCards()
        {
            // No cards drop until the total stars reach the photobook threshold from the tutorial
            // constants.
            if (SceneStateService.TotalStars < ConstantsConfigService.TutorialConstantsConfig.PhotobookStarThreshold)
            {
                return 0;
            }

            if (CurrentPhoto != null)
            {
                // Remaining cards for the photo in progress: for example, 5 required with 2
                // collected allows 3.
                return CurrentPhoto.CardsRequired - CollectedCards;
            }

            // Without a current photo, the full card count of the next eligible photo is offered;
            // the photo is looked up here but not made current.
            var photoConfig = GetNextPhotoConfig();

            if (photoConfig != null)
            {
                return photoConfig.CardsRequired;
            }

            return 0;
        }

        public void CompletePuzzle(string photoID)
        {
            // Only a photo waiting as a puzzle can be completed; any other id is logged as an
            // error and leaves state unchanged.
            if (photobookState.Puzzles.Contains(photoID))
            {
                photobookState.Puzzles.Remove(photoID);
                photobookState.CompletedPhotos.Add(photoID);
                return;
            }

            Log.Error("gamestate doesn't contain puzzle with id '{0}'", photoID);
        }

        public List<string> GetCollectionCompletedPhotos()
        {
            var result = new List<string>();

            // Returns a new list holding the unfinished puzzle ids, or an empty list before Init.
            if (photobookState != null)
                    result.AddRange(photobookState.Puzzles);

            return result;
        }

        public PhotoState GetPhotoState(string photoID)
        {
            var isCollectCompleted = IsCardCollectionCompleted(photoID);
            var isPuzzleCompleted = IsPuzzleCompleted(photoID);

            // A photo with a completed puzzle also counts as collection-completed, so checking the
            // collection first and the puzzle second separates the three states.
            if(isCollectCompleted)
                return isPuzzleCompleted ? PhotoState.PuzzleCompleted : PhotoState.CollectionCompleted;

            return PhotoState.CollectionInProgress;
        }

        private void InitCardCollection(PhotoConfig photoConfig)
        {
            if (photoConfig != null)
            {
                photobookState.CurrentPhotoId = photoConfig.PhotoId;
                CurrentPhoto = photoConfig;
                photobookState.CollectedCards = 0;
            }
        }

        private void CompleteCardCollection()
        {
            // Adds the id to Puzzles before clearing CurrentPhotoId, so the photo now counts as
            // collection-completed and GetNextPhotoConfig skips it.
            photobookState.Puzzles.Add(photobookState.CurrentPhotoId);
            photobookState.CurrentPhotoId = null;
            CurrentPhoto = null;
            photobookState.CollectedCards = 0;
        }

        private PhotoConfig GetNextPhotoConfig()
        {
            var latestUnlockedChapter = SceneStateService.GetLatestChapterNumber();
            // FirstPhotos take priority; OtherPhotos are searched only when no first photo in a
            // reached chapter is still collectable, and the result is null when both lists are
            // exhausted.
            var photo = PhotoConfigService.FirstPhotos
                .FirstOrDefault(config => config.ChapterNumber <= latestUnlockedChapter && !IsCardCollectionCompleted(config.PhotoId));

            if(photo == null)
                photo = PhotoConfigService.OtherPhotos
                    .FirstOrDefault(config => config.ChapterNumber <= latestUnlockedChapter && !IsCardCollectionCompleted(config.PhotoId));

            return photo;
        }
    }
}
