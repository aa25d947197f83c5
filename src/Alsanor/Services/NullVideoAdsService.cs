/*
 * Implements IVideoAdsService without any ad network. It reports support, treats preloading as an
 * immediate success and answers Show with a delayed success. Dispose, Init, tracking data and
 * Cancel do nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Services
{
    public class NullVideoAdsService : IDisposable, IVideoAdsService
    {
        public void Dispose()
        {
        }

        public bool IsSupported()
        {
            return true;
        }

        public void Init()
        {
        }

        public IEnumerator<VideoAdResult> Show(string adUnitId)
        {
            // Chains waits on AwaitConstants.WaitTwoSeconds before the final Success, so callers
            // see a delay before a successful result.
            return Coroutines.Coroutines.ContinueWith(Coroutines.Coroutines.Yield(AwaitConstants.WaitTwoSeconds),
                () => AwaitConstants.WaitTwoSeconds).ContinueWith(() => VideoAdResult.Success);
        }

        public int GetSecondsUntilRequestTimeout(string adUnitId)
        {
            // Fixed value, equal to the 30-second default timeout that AdUnitProcess uses.
            return 30;
        }

        public IEnumerator<VideoAdResult> Preload(string adUnitId)
        {
            return Coroutines.Coroutines.Yield(VideoAdResult.Success);
        }

        public void SetTrackingData(string adUnitId, Dictionary<string, object> data)
        {
        }

        public void Cancel(string adUnitId)
        {
        }
    }
}
