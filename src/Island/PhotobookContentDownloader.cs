/*
 * Downloads photobook sprites from asset bundles and keeps them in one cache keyed by sprite name.
 * LoadThumbnails starts loading the thumbnails bundle and, when it finishes, adds every sprite in
 * it to the cache. AwaitThumbnails lets a coroutine wait on that load, so it only works after
 * LoadThumbnails has set loadingFuture. GetThumbnail then reads from the cache. GetCharacterPhoto
 * returns a cached full photo after a short wait, or loads it from its own bundle and caches it.
 */
using DG.Tweening;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Alsanor.Adv5.Island {
	public class PhotobookContentDownloader : IDisposable {

		/// <summary>
		/// Holds both thumbnails and full photos. TryAdd keeps the first sprite stored under a
		/// name, so a duplicate name never replaces an entry.
		/// </summary>
		private readonly Dictionary<string, UnityEngine.Sprite> spriteCache = new Dictionary<string, UnityEngine.Sprite>();

		[Inject]
		public AssetBundleService AssetBundleService { private get; set; }

		private Future<object> loadingFuture;

		public void LoadThumbnails(Image loadingIndicator = null) {
			var downloadMonitor = new Alsanor.Services.AssetBundleManager.DownloadMonitor();
			if (loadingIndicator != null)
				downloadMonitor.OnProgress += (assetBundle, progress) => loadingIndicator.DOFillAmount(progress, 0.1f);
			// The previous thumbnail load is disposed first, so only one load is tracked at a
			// time.
			loadingFuture.SafeDispose();
			loadingFuture = AssetBundleService.LoadAssetBundle(AssetBundleConstants.CharacterPhotoThumbnailsBundle, downloadMonitor)
				.OnComplete<UnityEngine.AssetBundle>(RegisterThumbnails)
				.StartAndCatch();
		}

		public IEnumerator AwaitThumbnails() {
			return loadingFuture.Await();
		}

		private void RegisterThumbnails(UnityEngine.AssetBundle assetBundle) {
			var photos = assetBundle.LoadAllAssets<UnityEngine.Sprite>();

			for (var i = 0; i < photos.Length; i++) {
				spriteCache.TryAdd(photos[i].name, photos[i]);
			}
		}

		public UnityEngine.Sprite GetThumbnail(string photoId) {
			// Thumbnails are cached under their asset names, so photo id "p1" is looked up as
			// "p1_thumbnail".
			return spriteCache.SafeGetValue($"{photoId}_thumbnail");
		}

		public IEnumerator<UnityEngine.Sprite> GetCharacterPhoto(string photoId, Image loadingIndicator = null) {
			var photoName = string.Format(AssetBundleConstants.CharacterPhotoBundleFormat, photoId);

			// The formatted photo name is both the cache key and the asset name loaded below, so a
			// photo cached once is found here on the next call.
			var ticket = spriteCache.SafeGetValue(photoName);

			// We need to provide a result and need to indicate we are done
			if (ticket != null) {
				return Coroutines.Coroutines.Yield(AwaitConstants.WaitHalfSecond)
					.ContinueWith(() => Coroutines.Coroutines.Yield(ticket));
			}

			var downloadMonitor = new Alsanor.Services.AssetBundleManager.DownloadMonitor();
			if (loadingIndicator != null)
				downloadMonitor.OnProgress += (assetBundle, progress) => loadingIndicator.DOFillAmount(progress, 0.1f);

			// The bundle name comes from the already formatted photo name, not from the raw photo
			// id.
			var bundle = string.Format(AssetBundleConstants.CharacterPhotoBundle, photoName);

			return AssetBundleService.LoadAsset<UnityEngine.Sprite>(bundle, photoName, downloadMonitor)
				.ContinueWith(photo => RegisterCharacterPhotos(photo, photoName));
		}

		/// <summary>
		/// Caches under the key passed in; GetCharacterPhoto passes the formatted photo name. The
		/// sprite is yielded back so the chained coroutine still produces it as its result.
		/// </summary>
		public IEnumerator<UnityEngine.Sprite> RegisterCharacterPhotos(UnityEngine.Sprite photo, string photoId) {
			spriteCache.TryAdd(photoId, photo);
			return Coroutines.Coroutines.Yield(photo);
		}

		public void Dispose() {
			loadingFuture.SafeDispose();
			spriteCache.Clear();
		}

	}
}
