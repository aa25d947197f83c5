/*
 * Maps a scene to a flat tracking index from its ChapterNumber, which Init must have set: chapter
 * 2, scene 5 gives MaxScenesPerChapter + 5.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public static class SceneConfigTrackingExtensions
    {
        public static int ToTrackingIndex(this SceneConfig config)
        {
            var chapter = config.ChapterNumber;
            var scene   = config.GetSceneNumber();

            return (chapter - 1) * SceneConstants.MaxScenesPerChapter + scene;
        }
    }
}
