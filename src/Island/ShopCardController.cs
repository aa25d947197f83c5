/*
 * Base controller for a shop card cell. It shows the item's shop sprite, and if no sprite is
 * registered yet it first downloads the item's asset bundle. It then scales the image down so it
 * stays within a threshold that depends on the asset resolution. InitImage starts this, SetImage
 * finishes it and calls the overridable OnImageLoaded, and CleanUp removes listeners and disposes
 * the download future.
 */
using System.Collections.Generic;
using DG.Tweening;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.Island
{
	public abstract class ShopCardController: CellViewController<IsoItemConfig, ShopCard>
	{
		[Inject]
		public IslandIsoItemDownloader IsoItemDownloader { private get; set; }

		[Inject]
		public IsoItemSpriteRegistry IsoItemSpriteRegistry { private get; set; }

		[Inject]
		public ClientConfigService ClientConfigService { private get; set; }

		private Future loadingFuture;

		protected ShopCardController()
		{
		}

		public override void Dispose()
		{
			CleanUp();

			View.DestroyOwner();
		}

		// The size of the item on the shop shouldn't be greater than this threshold
		private static readonly Dictionary<string, float> ScaleThreshold = 
			new Dictionary<string, float>() { { AssetBundleConstants.SD, 2.7f }, { AssetBundleConstants.HD, 1.7f } };

		protected void InitImage(IsoItemConfig config)
		{
			var sprite = IsoItemSpriteRegistry.TryGetShopImage(config);

			InitWorkInProgressFlag(config);

			// With no sprite yet, the image is hidden and the preloader is shown. Its fill tweens
			// toward each reported progress, and when the download completes the sprite is fetched
			// from the registry and shown.
			if (sprite == null)
			{
				View.ItemImage.Alpha(0);
				View.Preloader.SetActive(true);
				View.PreloaderProgress.fillAmount = 0f;

				var monitor = new DownloadMonitor();
				monitor.OnProgress += (bundle, progress) =>
				{
					View.PreloaderProgress.DOFillAmount(progress, 0.1f);
				};

				loadingFuture = 
					Coroutines.Coroutines.OnComplete(IsoItemDownloader.DownloadAssetBundle(config.Id, 1, monitor)
						, () => { SetImage(IsoItemSpriteRegistry.GetShopImage(config)); })
						.StartAndCatch();
			}
			else
			{
				SetImage(sprite);
			}
		}

		private void InitWorkInProgressFlag(IsoItemConfig config)
		{
			// Work-in-progress colouring applies only in the CI environment; elsewhere the flag
			// images are left untouched.
			if (AppEnvironment.GetCurrent() != AppEnvironment.CI)
			{
				return;
			}

			foreach (var assetNotFinalImage in View.AssetNotFinalImages)
			{
				assetNotFinalImage.color = config.IsAssetWorkInProgress ? View.AssetNotFinalColor : View.AssetFinalColor;
			}
		}

		private void SetImage(UnityEngine.Sprite shopSprite)
		{
			View.ItemImage.Alpha(1);
			View.ItemImage.sprite = shopSprite;
			View.Preloader.SetActive(false);
			OnImageLoaded();
		}

		protected virtual void OnImageLoaded()
		{
			if (View.ItemImage != null && View.ItemImage.sprite != null)
			{
				// The current asset resolution must be a key of ScaleThreshold, otherwise this
				// lookup throws.
				float scale = ScaleThreshold[ClientConfigService.AssetResolution];
				var spriterScale = View.ItemImage.rectTransform.sizeDelta.y / View.ItemImage.sprite.rect.height;
				// With threshold 1.7, a height ratio of 3.4 gives a scale of 1.7/3.4 = 0.5, while
				// a ratio of 1.2 keeps a scale of 1.
				spriterScale = (spriterScale > scale) ? scale / spriterScale : 1f;

				var localScale = View.ItemImage.rectTransform.localScale;
				localScale.Set(spriterScale, spriterScale, localScale.z);
				View.ItemImage.rectTransform.localScale = localScale;
			}
		}

		protected void CleanUp()
		{
			View.RemoveAllPointerListeners();
			View.RemoveAllButtonListeners();
			loadingFuture.SafeDispose();
		}
	}
}
