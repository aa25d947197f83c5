// The tracking (analytics) service as the game sees it; SBSTrackingService implements it.
using System;
using System.Collections.Generic;

namespace Alsanor.Adv5.Services
{
    public interface ITrackingService : IDisposable
    {
        void Init();
        void GameStateInitialized();
        void UpdateUserInfo(string userId);
        void SetFacebookId(string facebookId);
        void ResetFacebookId();
        void SetAbTestGroups(string abTestGroups);
        void Prepare(string callName, Dictionary<string, object> data = null);
        void Track(string callName, Dictionary<string, object> data = null);
        void TrackFunnel(FunnelTrackingStep step, bool optional = false);
        void TrackLandmarkProgress(IsoItemState isoItem, string action, string videoId = null);
        Dictionary<string, object> PaymentDefaultParamters();
    }
}
