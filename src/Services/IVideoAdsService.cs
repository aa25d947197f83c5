// Rewarded video ads (Mobile/WebGL/Null variants): preload and show an ad unit, with its tracking data.
using System;
using System.Collections.Generic;

namespace Alsanor.Adv5.Services
{
    public interface IVideoAdsService : IDisposable
    {
        void Init();
        bool IsSupported();
        IEnumerator<VideoAdResult> Preload(string adUnitId);
        IEnumerator<VideoAdResult> Show(string adUnitId);
        void Cancel(string adUnitId);
        int GetSecondsUntilRequestTimeout(string adUnitId);
        void SetTrackingData(string adUnitId, Dictionary<string, object> data);
    }
}
