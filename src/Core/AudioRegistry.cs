using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Coroutines;
using Alsanor.Adv5.Services;
using static Alsanor.Adv5.Core.AssetBundleConstants;

namespace Alsanor.Adv5.Core
{
    public class AudioRegistry
    {
        private const string SFXAssetBundleURL = "sfx/sfx";

        private Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();
        [Inject] public AssetBundleService AssetBundleService { private get; set; }
        [Inject] public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        public void Init()
        {
            audioClips = new Dictionary<string, AudioClip>();
        }

        public IEnumerator DownloadSFX()
        {
            ErrorAnalyticsService.AddBreadcrumb("download audio sfx");
            return Download(SFXAssetBundleURL);
        }

        public AudioClip GetAudioClip(string name)
        {
            if (!string.IsNullOrEmpty(name) && audioClips.ContainsKey(name))
            {
                return audioClips[name];
            }

            return null;
        }

        private IEnumerator Download(string bundleUrl)
        {
            return AssetBundleService.LoadAssetBundle(bundleUrl)
                .OnComplete(bundle =>
                {
                    Register(bundle);
                });
        }

        private void Register(AssetBundle bundle)
        {
            var clips = bundle.LoadAllAssets<AudioClip>();
            foreach (var clip in clips)
            {
                audioClips.Add(clip.name, clip);
            }
        }
    }
}
