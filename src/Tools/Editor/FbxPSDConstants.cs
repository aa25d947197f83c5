/*
 * Shared string constants and regex patterns for matching layer names in PSD and FBX source files
 * during editor import.
 */
namespace Alsanor.Adv5.Tools
{
    public static class FBXConstants
    {
        /// <summary>
        /// Splits a name such as "part3-1-4" into id "3" and connections "1-4"; the connections
        /// text is then matched with the digit pattern below, giving "1" and "4". The id group may
        /// be empty, since it uses \d*.
        /// </summary>
        public static readonly string PuzzleTemplateLayerPattern = @"part(?<id>\d*)-(?<connections>.*)";
        public static readonly string PuzzleTemplateConnectionsPattern = @"(\d+)";
        public static readonly string PuzzleTemplateIdIdentifier = "id";
        public static readonly string PuzzleTemplateConnectionsIdentifier = "connections";
    }

    public static class PSDConstants
    {
        public static readonly string ItemIdentifier = "item";
        public static readonly string CastIdentifier = "cast";
        public static readonly string ClueIdentifier = "clue";
        public static readonly string BlockerIdentifier = "blocker_";
        public static readonly string BackgroundIdentifier = "background";
        public static readonly string HitIdentifier = "hit";
        public static readonly string OriginIdentifier = "origin";
        public static readonly string Shadow = "shadow";
        public static readonly string SceneThumbnailIdentifier = "thumbnail";
        public static readonly string MainSceneIdentifier = "main";
        public static readonly string MiniScenePrefix = "mini_";
        public static readonly string IgnorePrefix = "//";
        public static readonly string UIIdentifier = "UI";
        /// <summary>
        /// Captures the digits after "frame_", e.g. "frame_12" gives "12".
        /// </summary>
        public static readonly string AnimationPattern = @"frame_(?<frame>\d*)";
        public static readonly string ShopIdentifier = "shop";
        public static readonly string CoverIdentifier = "cover";
    }
}
