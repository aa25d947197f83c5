/*
 * Runs the seasonal shop tab: Init hides the tab, shows the preloader and starts a seasonal asset
 * download whose progress fills the bar. When the download future continues, the tab becomes
 * visible, gets its seasonal icon and hides the preloader. Dispose disposes that future.
 */
using System;
using DG.Tweening;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.Island
{
	public class SeasonalShopTabViewController : ShopTabViewController
	{
		[Inject] public SeasonalSpriteRegistry SeasonalSpriteRegistry { private get; set; }

		private Future loadingFuture;

		public override void Init(ShopTabView view, ShopCategory category, Action<ShopCategory> selectCategoryAction, Action<ShopCategory> moveHighlightAction)
		{
			base.Init(view, category, selectCategoryAction, moveHighlightAction);

			// Init needs a SeasonalShopTabView here, since the result of the as-cast is used
			// without a null check.
			SeasonalShopTabView shopTabView = view as SeasonalShopTabView;
			shopTabView.CanvasGroup.alpha = 0f;

			shopTabView.Preloader.SetActive(true);
			shopTabView.PreloaderProgress.fillAmount = 0f;

			DownloadMonitor loadingMonitor = new DownloadMonitor();
			// Each progress report tweens the fill over 0.1 seconds instead of setting it
			// directly.
			loadingMonitor.OnProgress += (bundle, progress) => shopTabView.PreloaderProgress.DOFillAmount(progress, 0.1f);

			// The future is kept so Dispose can stop the download chain if the tab goes away
			// before it finishes.
			loadingFuture = InjectionFactory.Create<DownloadSeasonalAssetsCommand>(loadingMonitor).Execute().ContinueWith(() =>
			{
				shopTabView.CanvasGroup.alpha = 1f;
				shopTabView.Icon.sprite = SeasonalSpriteRegistry.GetSprite("seasonal_icon_shop");
				shopTabView.Preloader.SetActive(false);
			}).StartAndCatch();
		}

		public override void Dispose()
		{
			loadingFuture.SafeDispose();
		}
	}
}
