// Plays a video from a url (VideoPlayerService), in a new player or a given one.
using System;
using System.Collections;
using UnityEngine.Video;

namespace Alsanor.Adv5.Cliffhanger
{
    public interface IVideoPlayer
    {
        IEnumerator Init(string url, Action onFirstFrame);
        IEnumerator Init(VideoPlayer player, string url, Action onFirstFrame);
        IEnumerator Play();
        void Hide();
    }
}
