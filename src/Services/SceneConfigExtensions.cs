/*
 * Derives numbers and asset paths from a SceneConfig. SceneId is parsed by position: its first
 * three characters are the chapter id and the characters at index 4 and 5 are the scene number. An
 * id shorter than six characters makes Substring throw, and non-digit parts make int.Parse throw.
 * The asset helpers read the ChapterId field instead, which only SceneConfigService.Init sets, so
 * they depend on that Init having run for the config.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public static class SceneConfigExtensions
    {
        public static bool IsAdventureScene(this SceneConfig config)
        {
            int sceneNumber = config.GetSceneNumber();
            // A scene is the adventure scene when its two-digit number equals
            // SceneConstants.AdventureSceneId; SceneConfigService marks every other scene as
            // hidden-object.
            return sceneNumber == SceneConstants.AdventureSceneId;
        }

        public static int GetChapterNumber(this SceneConfig config)
        {
            // A chapter prefix such as "007" parses to 7.
            return int.Parse(config.GetChapterId());
        }

        public static string GetChapterId(this SceneConfig config)
        {
            return config.SceneId.Substring(0, 3);
        }

        public static int GetSceneNumber(this SceneConfig config)
        {
            return int.Parse(config.GetSceneNumberString());
        }

        public static string GetSceneNumberString(this SceneConfig config)
        {
            // The character at index 3, between the chapter and the scene number, is skipped.
            return config.SceneId.Substring(4, 2);
        }

        public static int GetGlobalSceneNumber(this SceneConfig config)
        {
            // Chapters are spaced by MaxScenesPerChapter - 1: chapter 2, scene 5 gives 5 +
            // (MaxScenesPerChapter - 1). ToTrackingIndex spaces them by the full
            // MaxScenesPerChapter, so the two numbers differ.
            return config.GetSceneNumber() + (config.GetChapterNumber() - 1) * (SceneConstants.MaxScenesPerChapter - 1);
        }

        public static string SceneAssetBundleName(this SceneConfig config)
        {
            return string.Format("chapters/{0}/scene-{1}", config.ChapterId, config.SceneId);
        }

        public static string CliffhangerAssetBundleName(this SceneConfig config)
        {
            // The chapter id fills both placeholders, so chapter "003" yields
            // "chapters/003/cliffhanger-003".
            return string.Format("chapters/{0}/cliffhanger-{0}", config.ChapterId);
        }

        public static string CliffhangerStreamName(this SceneConfig config)
        {
            return string.Format("chapters/{0}/cliffhanger-{0}-stream", config.ChapterId);
        }

        public static string CliffhangerAssetName(this SceneConfig config)
        {
            return string.Format("{0}/cliffhangers/{1}.mp4", AssetBundleConstants.BundleRoot, config.ChapterId);
        }

        public static string ChapterLocalesAssetBundleName(this SceneConfig config)
        {
            // The bundle format constant is appended to the format string itself, so any {0}
            // inside it also receives the chapter id.
            return string.Format("chapters/{0}/" + AssetBundleConstants.ChapterLocalesBundleFormat, config.ChapterId);
        }

        public static string LocalesDialoguesAssetName(this SceneConfig config, string locale)
        {
            return string.Format(AssetBundleConstants.LocaleSceneDialguesAssetNameFormat, locale, config.ChapterId);
        }

        public static string LocalesHiddenObjectSceneItemsAssetName(this SceneConfig config, string locale)
        {
            return string.Format(AssetBundleConstants.LocaleHiddenObjectSceneItemsAssetNameFormat, locale, config.ChapterId, config.SceneId);
        }

        public static string LocalesAdventureSceneLineAssetName(this SceneConfig config, string locale)
        {
            return string.Format(AssetBundleConstants.LocaleAdventureSceneLineAssetNameFormat, locale, config.ChapterId);
        }

        public static string ChapterThumbnailsAssetBundleName(this SceneConfig config)
        {
            return string.Format("chapters/{0}/" + AssetBundleConstants.ChapterThumbnailsBundleFormat, config.ChapterId);
        }

        public static string ChapterThumbnailsAssetName(this SceneConfig config)
        {
            // Uses the two-character scene number string from SceneId, keeping any leading zero.
            return string.Format(AssetBundleConstants.ChapterThumbnailsAssetNameFormat, config.ChapterId, config.GetSceneNumberString());
        }

        public static string MusicAssetBundleName(this SceneConfig config)
        {
            // Music defaults to a fixed key in SceneConfig, so scenes without a music entry share
            // that bundle.
            return string.Format("music/music-{0}", config.Music);
        }

        public static string MusicAssetName(this SceneConfig config)
        {
            return string.Format(AssetBundleConstants.BundleRoot + "/music/{0}.wav", config.Music);
        }

        public static string GetDialogueAssetBundleName(this SceneConfig config)
        {
            return string.Format("chapters/{0}/chapter-{0}-dialogue.hd", config.ChapterId);
        }

        public static string CluesAssetBundleName(this SceneConfig config)
        {
            var assetName = string.Format(AssetBundleConstants.ClueBundleFormat, config.ChapterId);
            // The chapter id is formatted into the clue bundle name first, and that name is then
            // placed under the chapter folder.
            return string.Format("chapters/{0}/{1}", config.ChapterId, assetName);
        }

        public static string GetDialogueGeneralAssetName(this SceneConfig config)
        {
            // The three dialogue asset names share one format and differ only in the second
            // argument: dialogues, adventure or journal.
            return string.Format(AssetBundleConstants.ChapterDialogueAssetNameFormat, config.ChapterId, "dialogues");
        }

        public static string GetDialogueAdventureAssetName(this SceneConfig config)
        {
            return string.Format(AssetBundleConstants.ChapterDialogueAssetNameFormat, config.ChapterId, "adventure");
        }

        public static string GetDialogueJournalAssetName(this SceneConfig config)
        {
            return string.Format(AssetBundleConstants.ChapterDialogueAssetNameFormat, config.ChapterId, "journal");
        }

        public static string ToChapterId(int chapter)
        {
            // Zero-pads to three digits to match the prefix GetChapterId reads, so 7 becomes
            // "007". Numbers of 1000 or more produce four or more digits.
            return string.Format("{0:D3}", chapter);
        }
    }
}
