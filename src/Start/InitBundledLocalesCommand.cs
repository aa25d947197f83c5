/*
 * Loads the locale strings bundled with the app. It first settles the language, then builds the
 * asset path from the resulting bundle locale. It returns a coroutine that loads that asset from
 * the bundled locales bundle and passes the JSON it yields to the localisation service.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Start
{
    public class InitBundledLocalesCommand : ICommandAsync
    {
        [Inject]
        public AssetBundleService AssetBundleService { private get; set; }

        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        [Inject] 
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        public IEnumerator Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb("init bundled locales");
            
            // This must run before the path is built, because the path reads CurrentBundleLocale.
            LocalisationService.InitLanguage();
            var bundledLocalePath = AssetBundleConstants.BundleRoot + "/locales/" + LocalisationService.CurrentBundleLocale + "/" + AssetBundleConstants.BundledGameLocalesAssetName;

            return Coroutines.Coroutines.OnComplete(
                AssetBundleService.LoadLocalisation(AssetBundleConstants.BundledGameLocalesBundlePath, bundledLocalePath),
                (json) =>
                {
                    LocalisationService.Init(json);
                });
        }
    }
}
