// Stand-in for the MoPub SDK's rewarded videos (global MoPub, MoPubManager, MoPubRewardedNetwork): a request loads
// a video on the next frame; showing it plays a video that finishes: shown, the ad unit's reward (1) and closed, each
// raised through MoPubManager's events as the SDK does.
using System;
using System.Collections.Generic;
using SdkStandIn;
using UnityEngine;

public enum MoPubRewardedNetwork
{
    AdColony,
    Facebook,
    Unity
}

public static class MoPub
{
    private static readonly HashSet<string> Loaded = new HashSet<string>();

    public static void loadRewardedVideoPluginsForAdUnits(string[] adUnitIds)
    {
        Debug.Log("MoPub (stand-in): rewarded video ad units " + string.Join(", ", adUnitIds));
    }

    public static void initializeRewardedVideo(MoPubRewardedNetwork[] networks)
    {
        Debug.Log("MoPub (stand-in): rewarded video networks " + string.Join(", ", networks));
    }

    public static void requestRewardedVideo(string adUnitId, IList<object> mediationSettings = null, string keywords = null,
        double latitude = 99999.0, double longitude = 99999.0)
    {
        NextFrame.Post(() =>
        {
            Loaded.Add(adUnitId);
            MoPubManager.RaiseLoaded(adUnitId);
        });
    }

    public static bool hasRewardedVideo(string adUnitId)
    {
        return Loaded.Contains(adUnitId);
    }

    // The video plays to its end on the next frame; one load shows once.
    public static void showRewardedVideo(string adUnitId)
    {
        if (!Loaded.Remove(adUnitId))
        {
            NextFrame.Post(() => MoPubManager.RaiseFailedToPlay("No rewarded video loaded for " + adUnitId));
            return;
        }
        NextFrame.Post(() => MoPubManager.RaiseFinishedVideo(adUnitId));
    }
}

public static class MoPubManager
{
    public class RewardedVideoData
    {
        public string adUnitId;
        public string label;
        public float amount;

        public override string ToString()
        {
            return string.Format("adUnitId: {0}, label: {1}, amount: {2}", adUnitId, label, amount);
        }
    }

    public static event Action<string> onRewardedVideoLoadedEvent;
    public static event Action<string> onRewardedVideoFailedEvent;
    public static event Action<string> onRewardedVideoExpiredEvent;
    public static event Action<string> onRewardedVideoShownEvent;
    public static event Action<string> onRewardedVideoClickedEvent;
    public static event Action<string> onRewardedVideoFailedToPlayEvent;
    public static event Action<RewardedVideoData> onRewardedVideoReceivedRewardEvent;
    public static event Action<string> onRewardedVideoClosedEvent;
    public static event Action<string> onRewardedVideoLeavingApplicationEvent;

    internal static void RaiseLoaded(string adUnitId)
    {
        onRewardedVideoLoadedEvent?.Invoke(adUnitId);
    }

    internal static void RaiseFailedToPlay(string error)
    {
        onRewardedVideoFailedToPlayEvent?.Invoke(error);
    }

    // A video that plays to its end: shown, rewarded with the ad unit's reward, closed.
    internal static void RaiseFinishedVideo(string adUnitId)
    {
        onRewardedVideoShownEvent?.Invoke(adUnitId);
        onRewardedVideoReceivedRewardEvent?.Invoke(new RewardedVideoData { adUnitId = adUnitId, label = "", amount = 1f });
        onRewardedVideoClosedEvent?.Invoke(adUnitId);
    }
}
