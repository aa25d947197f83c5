/*
 * Adds an error-analytics breadcrumb, then returns AssetBundleService.PreInit's enumerator without
 * running it, so the caller drives the pre-initialisation after the breadcrumb is recorded.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5
{
    public class PreInitAssetBundleServiceCommand : ICommandAsync
    {
        [Inject] public AssetBundleService AssetBundleService { private get; set; }

        [Inject] public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        public IEnumerator Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb("pre init asset bundles");
            return AssetBundleService.PreInit();
        }
    }
}
