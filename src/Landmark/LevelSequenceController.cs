/*
 * Drives a level cell of the landmark sequence. Each Update resets the preloader and shows the
 * level icon. A cached icon is set at once; otherwise it is downloaded while the preloader fill
 * shows progress. The cell then shows the checkmark or the flower container according to bar
 * progress. CompleteSequence scales the level container up, turns on the glow, punches the
 * checkmark and waits half a second. CleanUp, which base.Update calls first, also disposes any
 * pending download future.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Landmark
{
    public class LevelSequenceController : SequenceController
    {
        private const float ScaleTime = 0.2f;
        private const float LevelScale = 1.2f;

        /// <summary>
        /// Set only when the icon was not cached; disposed in CleanUp.
        /// </summary>
        private Future loadingFuture;

        [Inject] public AssetBundleService AssetBundleService { private get; set; }
        [Inject] public LandmarkIconDownloader LandmarkIconDownloader { private get; set; }
        private LevelSequenceView View => base.View as LevelSequenceView;

        public override void Update(SequenceState data, int index)
        {
            base.Update(data, index);
            InitPreloader();
            InitImage();
            // Undoes the 1.2 scale that a previous CompleteSequence may have left.
            View.LevelContainer.transform.localScale = Vector3.one;
            SetLevelProgress();
        }

        public override IEnumerator CompleteSequence()
        {
            // In order: scale to 1.2 over 0.2s, then glow and checkmark punch, then a half-second
            // wait.
            return View.LevelContainer.transform.DOScale(LevelScale, ScaleTime)
                .WaitForCompletion()
                .Yield()
                .ContinueWith(() =>
                {
                    View.Glow.gameObject.SetActive(true);
                    // The punch is not awaited; it plays during the following wait.
                    View.Checkmark.transform.DOPunchScale(Vector3.one, 1, 10).SetEase(Ease.OutQuad);
                })
                .ContinueWith(() => { return AwaitConstants.WaitHalfSecond; });
        }

        protected override void InitText()
        {
            // The level number shown is Data.Index.
            View.Title.text = LocalisationService.GetText("popup.landmark.level", "level_number", Data.Index);
            base.InitText();
        }

        private void InitPreloader()
        {
            // The image stays invisible, with an empty preloader fill, until an icon is set.
            View.Image.Alpha(0f);
            View.Preloader.SetActive(true);
            View.PreloaderProgress.fillAmount = 0f;
        }

        private void InitImage()
        {
            var loadedSprite = LandmarkIconDownloader.GetIcon(Data.IsoItem.Id, Data.Index);

            if (loadedSprite != null)
            {
                ReplaceIcon(loadedSprite);
            }
            else
            {
                // OnDownloadProgress fills the preloader, and ReplaceIcon receives the downloaded
                // sprite.
                loadingFuture = LandmarkIconDownloader
                    .GetIconAsync(Data.IsoItem.Id, Data.Index, OnDownloadProgress)
                    .OnComplete(
                        ReplaceIcon
                    )
                    .StartAndCatch();
            }
        }

        private void ReplaceIcon(Sprite icon)
        {
            View.Image.sprite = icon;
            View.Image.Alpha(1f);
            View.Preloader.SetActive(false);
        }

        private void SetLevelProgress()
        {
            var isLevelReady = Data.BarProgress >= LandmarkConstants.BarsPerDot;
            // Resets the size that the completion punch may have changed.
            View.Checkmark.transform.localScale = Vector3.one;
            View.Checkmark.SetActive(isLevelReady);
            View.FlowerContainer.SetActive(!isLevelReady);

            // The glow is turned on only by CompleteSequence.
            View.Glow.gameObject.SetActive(false);
        }

        private void OnDownloadProgress(float progress)
        {
            View.PreloaderProgress.fillAmount = progress;
        }

        protected override void CleanUp()
        {
            base.CleanUp();
            loadingFuture.SafeDispose();
        }
    }
}
