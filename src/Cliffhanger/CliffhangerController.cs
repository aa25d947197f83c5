/*
 * Plays a cliffhanger video when the asset bundle service has a URL for the asset. Init resolves
 * the URL, prepares the video player if there is one, and then hides it. Play shows the video with
 * touches blocked until it ends. With no URL, hasVideo stays false and Play finishes at once.
 */
using System;
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using NLog;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using Log = NLog.Log;

namespace Alsanor.Adv5.Cliffhanger {
    public class CliffhangerController : SceneController<CliffhangerController, CliffhangerRoot> {
        private readonly Log Log = Log.Logger<CliffhangerController>();

        [Inject]
        public AssetBundleService AssetBundleService { get; set; }

        [Inject]
        public IVideoPlayer VideoPlayer { get; set; }

        private bool hasVideo;

        public IEnumerator Init(string assetName, Action onFirstFrame) {
            // Reset so that a video from an earlier Init does not make Play run for an asset
            // without a URL.
            hasVideo = false;
            return AssetBundleService.GetUrlForAsset(assetName)
                .ContinueWith(optional => {
                    if (optional.HasValue) {
                        Log.Debug("stream url: {0}", optional.Value);
                        hasVideo = true;
                        return VideoPlayer.Init(optional.Value, onFirstFrame);
                    }
                    return Coroutines.Coroutines.Empty();
                })
                .ContinueWith(() => Hide());
        }

        public IEnumerator Play() {
            if (!hasVideo) {
                return Coroutines.Coroutines.Empty();
            }
            // Blocks input for the length of playback; Hide removes the blocker once playback
            // ends.
            SceneRoot.TouchBlocker.SetActive(true);
            return VideoPlayer.Play().ContinueWith(() => {
                Hide();
            });
        }

        private void Hide() {
            SceneRoot.TouchBlocker.SetActive(false);
            if (hasVideo) {
                VideoPlayer.Hide();
            }
        }
    }
}
