/*
 * Scene references for VideoAdsFallbackController: the canvas toggled around playback, the video
 * surface, and two buttons, each with a CanvasGroup that fades it in.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Alsanor.Adv5.VideoAds
{
    public class VideoAdsFallbackRoot : Core.SceneRoot<VideoAdsFallbackRoot, VideoAdsFallbackController>
    {
        public Canvas Canvas;
        public VideoPlayer VideoPlayer;
        
        public CanvasGroup CallToActionButtonCanvasGroup;
        public Button CallToActionButton;
        
        public CanvasGroup CloseButtonCanvasGroup;
        public Button CloseButton;
    }
}
