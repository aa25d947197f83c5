// Stand-in for Unity's UnityEngine.Video: no video decoding; a VideoPlayer "plays" a video of zero length:
// Prepare raises prepareCompleted and Play raises loopPointReached, each on a later frame; a url naming a missing
// file raises errorReceived instead and never plays.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip,
        Url
    }

    public enum VideoRenderMode
    {
        CameraFarPlane,
        CameraNearPlane,
        RenderTexture,
        MaterialOverride,
        APIOnly
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        public Camera targetCamera;
        public VideoRenderMode renderMode = VideoRenderMode.CameraFarPlane;
        public VideoSource source;
        public string url;
        public ushort controlledAudioTrackCount;
        private readonly Dictionary<ushort, AudioSource> audioTargets = new Dictionary<ushort, AudioSource>();
        private int playing;

        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }

        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource audioSource) { audioTargets[trackIndex] = audioSource; }

        // A url naming a file that doesn't exist can't be prepared: the player reports an error instead.
        public void Prepare()
        {
            if (isPrepared) return;
            Later.Do(() =>
            {
                if (this == null || isPrepared) return;
                if (source == VideoSource.Url && System.Uri.TryCreate(url, System.UriKind.Absolute, out var uri) && uri.IsFile && !System.IO.File.Exists(uri.LocalPath))
                {
                    errorReceived?.Invoke(this, "Cannot read file " + uri.LocalPath);
                    return;
                }
                isPrepared = true;
                prepareCompleted?.Invoke(this);
            });
        }

        public void Play()
        {
            if (!isPrepared) Prepare();
            isPlaying = true;
            var run = ++playing;
            Later.Do(() => Later.Do(() =>
            {
                if (this == null || run != playing || !isPlaying || !isPrepared) return;
                isPlaying = false;
                loopPointReached?.Invoke(this);
            }));
        }

        public void Pause() { isPlaying = false; }

        public void Stop()
        {
            isPlaying = false;
            isPrepared = false;
        }
    }
}
