/*
 * Wraps a Unity VideoPlayer that streams from a URL. Init configures the player, routes its audio
 * through the AudioService and waits until preparation ends. Play starts the clip and waits for it
 * to end. Both waits are completion objects filled by the player's events, and an error completes
 * both so neither wait hangs, after which Play returns at once. In camera render modes the target
 * camera is kept disabled except while playing.
 */
using System;
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using UnityEngine;
using UnityEngine.Video;
using Log = NLog.Log;

namespace Alsanor.Adv5.Cliffhanger {
    public class VideoPlayerService : IVideoPlayer {
        private readonly VideoPlayer videoPlayerPrefab;
        private VideoPlayer videoPlayer;
        private readonly Log Log = Log.Logger<VideoPlayerService>();

        private WaitForCompletion waitForPrepare;
        private WaitForCompletion waitForComplete;
        private bool hasError;

        [Inject]
        public AudioService AudioService { private get; set; }

        public VideoPlayerService(VideoPlayer videoPlayerPrefab) {
            this.videoPlayerPrefab = videoPlayerPrefab;
        }
        public IEnumerator Init(string url, Action onFirstFrame) {
            // Instantiates a new player from the prefab on every call.
            return Init(VideoPlayer.Instantiate(videoPlayerPrefab), url, onFirstFrame);
        }

        public IEnumerator Init(VideoPlayer player, string url, Action onFirstFrame) {
            waitForPrepare = new WaitForCompletion();
            waitForComplete = new WaitForCompletion();
            // New completion objects and a cleared error flag for each Init, so a previous clip's
            // state does not carry over.
            hasError = false;

            videoPlayer = player;

            videoPlayer.source = VideoSource.Url;
            videoPlayer.url = url;
            videoPlayer.errorReceived += OnErrorReceived;
            videoPlayer.prepareCompleted += OnPrepareCompleted;

            if (IsUsingCamera()) {
                // Disabled so a camera-based player draws nothing until Play enables it.
                videoPlayer.targetCamera.enabled = false;
            }

            var audioSource = AudioService.GetAudioSourceForVideoPlayer();
            // One audio track, track 0, is sent to the AudioService's source at the current music
            // volume.
            videoPlayer.controlledAudioTrackCount = 1;
            videoPlayer.EnableAudioTrack(0, true);
            videoPlayer.SetTargetAudioSource(0, audioSource);
            audioSource.volume = AudioService.MusicVolume;

            videoPlayer.Prepare();

            // Resumes on prepareCompleted or errorReceived, whichever comes first.
            yield return waitForPrepare.Await();
        }

        public IEnumerator Play() {
            if (hasError) {
                yield break;
            }
            waitForComplete.Reset();

            if (IsUsingCamera()) {
                videoPlayer.targetCamera.enabled = true;
            }

            // Subscribed for each Play and removed in OnVideoCompleted, so each playback completes
            // its wait once.
            videoPlayer.loopPointReached += OnVideoCompleted;
            videoPlayer.Play();

            yield return waitForComplete.Await();
        }

        public void Hide()
        {
            if (IsUsingCamera()) {
                videoPlayer.targetCamera.enabled = false;
            }
        }

        private bool IsUsingCamera() {
            return videoPlayer.renderMode == VideoRenderMode.CameraFarPlane ||
                   videoPlayer.renderMode == VideoRenderMode.CameraNearPlane;
        }

        private void OnPrepareCompleted(VideoPlayer source) {
            Log.Debug("OnPrepareCompleted");
            videoPlayer.prepareCompleted -= OnPrepareCompleted;
            waitForPrepare.Complete();
        }

        private void OnVideoCompleted(VideoPlayer source) {
            Log.Debug("OnVideoCompleted");
            videoPlayer.loopPointReached -= OnVideoCompleted;
            waitForComplete.Complete();
        }

        private void OnErrorReceived(VideoPlayer source, string errorMessage) {
            Log.Debug("OnErrorReceived: {0}", errorMessage);
            // The handler unsubscribes itself, so only the first error per subscription is
            // recorded. Completing both waits releases whichever of Init or Play is waiting.
            videoPlayer.errorReceived -= OnErrorReceived;
            hasError = true;
            waitForPrepare.Complete();
            waitForComplete.Complete();
        }

    }
}
