/*
 * Downloads a scene's chapter thumbnail sprite, taking the bundle and asset names from the scene
 * config and showing progress on the given image.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.SceneBrowser
{
    public class DownloadSceneThumbnailCommand : DownloadSpriteAndShowProgressCommand
    {
        public DownloadSceneThumbnailCommand(SceneConfig config, Image loader) : 
            base(config.ChapterThumbnailsAssetBundleName(), config.ChapterThumbnailsAssetName(), loader) {}
    }
}
