/*
 * Plays a fallback video in place of an ad, then reveals a close button and a call-to-action link.
 * Init resolves the asset name to a URL through AssetBundleService and prepares the video player
 * with it while the canvas is hidden. It then turns the root off again and yields Success, or
 * yields Failure if no URL exists. Play shows the canvas and plays the video; once that coroutine
 * finishes, it wires the buttons and fades them in over 0.3 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Alsanor.Adv5.Cliffhanger;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using static Alsanor.Coroutines.Coroutines;

namespace Alsanor.Adv5.VideoAds
{
    public class VideoAdsFallbackController : SceneController<VideoAdsFallbackController, VideoAdsFallbackRoot>
    {
        private string callToActionUrl;
        
        private readonly NLog.Log Log = NLog.Log.Logger<VideoAdsFallbackController>();
        
        [Inject]
        public AssetBundleService AssetBundleService { private get; set; }

        [Inject] 
        public IVideoPlayer VideoPlayer { private get; set; }

        public IEnumerator<VideoAdResult> Init(string assetName, string callToActionUrl)
        {
            this.callToActionUrl = callToActionUrl;

            // Both buttons start fully transparent so they appear only through the fade at the end
            // of Play.
            SceneRoot.CallToActionButtonCanvasGroup.alpha = 0;
            SceneRoot.CloseButtonCanvasGroup.alpha = 0;
            SceneRoot.gameObject.SetActive(true);
            SceneRoot.Canvas.gameObject.SetActive(false);
            
            Log.Debug("stream url: {0}", assetName);

            return base.Init()
                .ContinueWith(() => AssetBundleService.GetUrlForAsset(assetName))
                .ContinueWith(optional =>
                {
                    // A missing URL ends the chain with Failure and leaves the video player
                    // untouched.
                    if (!optional.HasValue)
                        return Yield(VideoAdResult.Failure);

                    
                    // After preparation the root is switched off again; it stays hidden until Play
                    // turns it back on.
                    return VideoPlayer.Init(SceneRoot.VideoPlayer, optional.Value, () => {})
                        .ContinueWith(() => SceneRoot.gameObject.SetActive(false))
                        .ContinueWith(() => VideoAdResult.Success);
                });
        }

        public IEnumerator Play()
        {
            SceneRoot.CallToActionButtonCanvasGroup.alpha = 0;
            SceneRoot.CloseButtonCanvasGroup.alpha = 0;
            SceneRoot.gameObject.SetActive(true);
            SceneRoot.Canvas.gameObject.SetActive(true);
            
            return VideoPlayer.Play().ContinueWith(() =>
            {
                AddListeners();
                SceneRoot.CloseButtonCanvasGroup.DOFade(1, 0.3f);
                SceneRoot.CallToActionButtonCanvasGroup.DOFade(1, 0.3f);
            });
        }

        private void AddListeners()
        {
            // Listeners are cleared first, so calling Play more than once does not stack duplicate
            // handlers.
            SceneRoot.CloseButton.RemoveAllButtonListeners();
            SceneRoot.CallToActionButton.RemoveAllButtonListeners();
            
            SceneRoot.CloseButton.onClick.AddListener(OnCloseButton);
            SceneRoot.CallToActionButton.onClick.AddListener(OnCallToActionButton);
        }

        private void OnCloseButton()
        {
            Hide();
        }

        private void OnCallToActionButton()
        {
            // Only opens the URL; the fallback stays on screen until the close button is pressed.
            UrlUtil.OpenWindow(callToActionUrl);
        }


        private void Hide()
        {
            SceneRoot.gameObject.SetActive(false);
            SceneRoot.Canvas.gameObject.SetActive(false);
            VideoPlayer.Hide();
        }
    }
}
