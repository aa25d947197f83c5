/*
 * Loads one chapter's journal texts for the current locale from that chapter's locale asset bundle
 * and replaces the journal locales with them.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Journal
{
    public class DownloadJournalLocalesCommand : ICommandAsync
    {
        private readonly string chapterId;

        public DownloadJournalLocalesCommand(string chapterId)
        {
            this.chapterId = chapterId;
        }

        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        [Inject]
        public AssetBundleService AssetBundleService { private get; set; }

        public IEnumerator Execute()
        {
            // For chapter id "2" this gives "chapters/2/chapter-2-locale"; the file name inside
            // combines the current locale and the chapter id.
            string bundleName = $"chapters/{chapterId}/chapter-{chapterId}-locale";
            string currentLocale = LocalisationService.CurrentBundleLocale;
            string fileName = string.Format(AssetBundleConstants.LocaleJournalAssetNameFormat, currentLocale, chapterId);

            // The replace runs only after the JSON has loaded.
            return AssetBundleService.LoadLocalisation(bundleName, fileName)
                .ContinueWith<JSONNode>(json => LocalisationService.ReplaceJournalLocales(json));
        }
    }
}
