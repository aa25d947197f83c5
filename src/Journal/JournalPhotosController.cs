/*
 * Shows the chapter's character and background photos. Init creates a photo controller for each
 * view, keyed by asset name. Each load hides both photos and shows a spinner, then loads the
 * chapter's photo asset bundle. It takes one sprite per key from the bundle and fades both photos
 * in. Asset names come from a shared format filled with the chapter id and the key, so each key
 * must match a sprite name in the bundle.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using UnityEngine;

namespace Alsanor.Adv5.Journal
{
    public class JournalPhotosController : JournalContentSubController
    {
        private const string CharacterPhotoAssetName = "character";

        private const string BackgroundPhotoAssetName = "background";

        private readonly JournalPhotosView view;

        /// <summary>
        /// The keys also serve as the asset-name suffix in GetCharacterPath and GetBackgroundPath.
        /// </summary>
        private Dictionary<string, JournalPhotoController> photos;

        public JournalPhotosController(JournalPhotosView view)
        {
            this.view = view;
        }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public AssetBundleService AssetBundleService { private get; set; }

        public override void Init()
        {
            photos = new Dictionary<string, JournalPhotoController>
            {
                {CharacterPhotoAssetName, InjectionFactory.Create<JournalPhotoController>(view.CharacterPhoto)},
                {BackgroundPhotoAssetName, InjectionFactory.Create<JournalPhotoController>(view.BackgroundPhoto)}
            };
        }

        public override void Dispose()
        {
            // base.Dispose stops any running load before the map is cleared, so a pending step
            // cannot reach the emptied dictionary.
            base.Dispose();
            photos.Clear();
        }

        protected override IEnumerator LoadAsync()
        {
            return Coroutines.Coroutines.Empty()
                .ContinueWith(() => HidePhotos())
                .ContinueWith(() => DownloadPhotoBundle())
                .ContinueWith<AssetBundle>(bundle => ExtractAndUpdatePhotos(bundle))
                .ContinueWith(() => ShowPhotos());
        }

        private void HidePhotos()
        {
            photos.Values.ForEach(photo => photo.Hide());
            view.Spinner.SetActive(true);
        }

        private void ShowPhotos()
        {
            photos.Values.ForEach(photo => photo.Show());
            view.Spinner.SetActive(false);
        }

        private IEnumerator<AssetBundle> DownloadPhotoBundle()
        {
            // The bundle path depends only on the chapter id.
            var bundlePath = string.Format(AssetBundleConstants.JournalPhotosBundlePathFormat, chapterId);
            return AssetBundleService.LoadAssetBundle(bundlePath, null);
        }

        private void ExtractAndUpdatePhotos(AssetBundle bundle)
        {
            // If the bundle has no sprite by that name, LoadAsset returns null and the image is
            // left without a sprite.
            photos[CharacterPhotoAssetName].SetSprite(bundle.LoadAsset<Sprite>(GetCharacterPath()));
            photos[BackgroundPhotoAssetName].SetSprite(bundle.LoadAsset<Sprite>(GetBackgroundPath()));
        }

        private string GetCharacterPath()
        {
            return string.Format(AssetBundleConstants.JournalPhotosAssetNameFormat, chapterId, CharacterPhotoAssetName);
        }

        private string GetBackgroundPath()
        {
            return string.Format(AssetBundleConstants.JournalPhotosAssetNameFormat, chapterId, BackgroundPhotoAssetName);
        }
    }
}
