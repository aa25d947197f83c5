using Alsanor.AssetBundles;

namespace Alsanor.Adv5.Core
{
    public static class AssetBundleConstants
    {
        public static readonly string BundleRoot = "Assets/Content";

        public static readonly string BundledGameLocalesBundleName = "bundled-game-locale";
        public static readonly string BundledGameLocalesBundlePath = string.Format("locale/{0}", BundledGameLocalesBundleName);
        public static readonly string BundledGameLocalesAssetName = "bundled_texts.json";

        public static readonly string PeerNamesLocalesBundleName = "peer-names-locale";
        public static readonly string PeerNamesLocalesBundlePath = string.Format("locale/{0}", PeerNamesLocalesBundleName);
        public static readonly string PeerNamesLocalesAssetName = "peer_names.json";

        public static readonly string GameLocalesBundleName = "game-locale";
        public static readonly string GameLocalesBundlePath = string.Format("locale/{0}", GameLocalesBundleName);
        public static readonly string GameLocalesAssetName = "texts.json";

        public static readonly string FeatureDialogueLocalesSourcePattern = @"(?<language>\w*)[\/\\](?<feature>jj-.*)[\/\\]";
        public static readonly string FeatureDialogueLocalesBundleFormat = "{0}-locale";
        public static readonly string FeatureDialogueLocalesBundlePattern = @"jj-.*-locale";

        public static readonly string PhotobookLocalesBundlePath = string.Format("locale/{0}", GameLocalesBundleName);
        public static readonly string PhotobookLocalesAssetName = "photobook.json";
        public static readonly string LandmarksLocalesAssetName = "landmarks.json";

        public static readonly string ChapterLocalesSourcePattern = @"(?<language>\w*)[\/\\]chapter-(?<chapter>\d{3})[\/\\]";
        public static readonly string ChapterLocalesBundleFormat = "chapter-{0}-locale";
        public static readonly string ChapterLocalesBundlePattern = @"chapter-(?<chapter>\d{3})-locale";

        public static readonly string LocaleSceneDialguesAssetNameFormat = BundleRoot + @"/locales/{0}/chapter-{1}/jj-chapter-{1}-dialogues.json";

        public static readonly string LocaleHiddenObjectSceneItemsAssetNameFormat = BundleRoot + "/locales/{0}/chapter-{1}/jj-items-{2}.json";

        public static readonly string LocaleAdventureSceneLineAssetNameFormat = BundleRoot+ "/locales/{0}/chapter-{1}/jj-chapter-{1}-adventure.json";

        public static readonly string LocaleJournalAssetNameFormat = BundleRoot + "/locales/{0}/chapter-{1}/jj-chapter-{1}-journal.json";

        public static readonly string LocalePeerNamesAssetNameFormat = BundleRoot + "/locales/{0}/peer_names.json";

        public static readonly string LandmarkDialoguesAssetBundleName = "locale/jj-landmarks-{0}-locale";
        public static readonly string LandmarkDialogueAssetNameFormat = BundleRoot + "/locales/{0}/jj-landmarks-{1}/jj-landmarks-{1}.json";

        public static readonly string ChapterThumbnailsBundleFormat = "chapter-{0}-thumbnails";
        public static readonly string ChapterThumbnailsBundlePattern = @"chapter-(?<chapter>\d{3})-thumbnails";
        public static readonly string ChapterThumbnailsAssetNameFormat = BundleRoot + "/thumbnails/{0}/{1}_thumbnail.png";

        public static readonly string JournalPhotosBundlePathFormat = "chapters/{0}/chapter-{0}-journal";
        public static readonly string JournalPhotosAssetNameFormat = BundleRoot + "/journal/{0}/{1}.png";

        public static readonly string SceneRootName = "Scene_Root";

        public static readonly string AdventureSceneIdPattern = @"(?<id>(?<chapter>\d{3})-(?<scene>06))";
        public static readonly string HiddenObjectSceneIdPattern = @"(?<id>(?<chapter>\d{3})-(?<scene>0[1-5]))";

        public static readonly string CharacterBundleFormat = "character-{0}";
        public static readonly string CharacterBundlePathFormat = "characters/character-{0}";

        public static readonly string CharacterAdventureBundleFormat = "character_adventure-{0}-{1}";
        public static readonly string CharacterAdventureBundlePathFormat = "characters_adventure/character_adventure-{0}-{1}";

        public static readonly string ChapterDialogueBundleFormat = "chapter-{0}-dialogue";
        public static readonly string ChapterDialogueBundlePattern = @"chapter-(?<chapter>\d{3})-dialogue";

        public static readonly string DialogueBackgroundBundlePathFormat = "dialogues/{0}";
        public static readonly string DialogueBackgroundBundleFormat = "{0}_backgrounds";

        public static readonly string ChapterDialogueAssetNameFormat = BundleRoot + "/dialogue/jj-chapter-{0}-{1}.json";

        public static readonly string LandmarkDialogueBackgroundFormat = "{0}-{1}";

        public static readonly string IntroMusicBundleName = string.Format("music/music-{0}", Music.intro);
        public static readonly string IntroMusicAssetName = string.Format("{0}/music/{1}.wav", BundleRoot, Music.intro);

        public static readonly string IslandMusicBundleName = string.Format("music/music-{0}", Music.island);
        public static readonly string IslandMusicAssetName = string.Format("{0}/music/{1}.wav", BundleRoot, Music.island);

        public static readonly string MusicBundleFormat = "music-{0}";
        public static readonly string MusicBundlePattern = @"music-(\w*)";

        public static readonly string SFXBundleFormat = "sfx";
        public static readonly string SFXBundlePattern = @"sfx";

        public static readonly string ClueBundleFormat = "chapter-{0}-clues";
        public static readonly string ClueBundlePattern = @"chapter-(?<chapter>\d{3})-clues";
        public static readonly string ClueBundlePathFormat = "chapters/{0}/{1}";

        public static readonly string LandmarkBundlePattern = @"icons_\S+";
        public static readonly string LandmarkBundlePathFormat = "landmarks/icons_{0}";
        public static readonly string LandmarkAssetNameFormat = BundleRoot + @"/landmarks/icons_{0}/icons_{0}_{1}.png";
        public static readonly string LandmarkSpriteNameFormat = "icons_{0}_{1}";

        public static readonly string JournalBundleFormat = "chapter-{0}-journal";
        public static readonly string JournalBundlePattern = @"chapter-(?<chapter>\d{3})-journal";

        public static readonly string SeasonalBundleFormat = "season-{0}";
        public static readonly string SeasonalBundlePathFormat = "seasonals/season-{0}";
        public static readonly string SeasonalBundlePattern = @"season-(.*)";

        public static readonly string CliffhangerVideoExtension = ".mp4";
        public static readonly string CliffhangerLengthExtension = "_length.txt";

        public static readonly string CharacterPhotoBundlePattern = @"(\d*)_(image)";
        public static readonly string CharacterPhotoThumbnailsBundleFormat = "character_photos_thumbnails";
        public static readonly string CharacterPhotoThumbnailsBundle = string.Format("character_photos/thumbnails/{0}", CharacterPhotoThumbnailsBundleFormat);

        public static readonly string CharacterPhotoBundleFormat = "{0}_image";
        public static readonly string CharacterPhotoBundle = "character_photos/{0}";

        public static readonly string CharacterCardBundleFormat = "card_{0}";
        public static readonly string CharacterCardBundlePathFormat = "character_cards/card_{0}";
        public static readonly string CharacterCardBundlePattern = @"card_(?<name>[a-z]+)";

        public static string GetMoodFromCharacterMood(string characterAndMood, string characterId)
        {
            return characterAndMood.Substring(characterId.Length + 1);
        }

        public static string GetSpeakerMoodName(string characterId, string mood)
        {
            return string.Format("{0}_{1}", characterId, mood).ToLower();
        }

        public static readonly string HD = "hd";
        public static readonly string SD = "sd";

        public static string LocalisationDevIdentifier = "dev";
        public static string LocalisationDevBundleModifier = "-" + LocalisationDevIdentifier;
    }
}
