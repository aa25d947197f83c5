/*
 * Adds the Facebook and peer-group friend counts from SocialFriendsService to visit-friends calls,
 * without replacing values the caller set. It keeps no prepared state, so Prepare only logs a
 * warning and Dispose does nothing.
 */
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Tracking.Parameters;
using NLog;

namespace Alsanor.Adv5.Services
{
    public class VisitFriendsParameterProvider : IParameterProvider, IPrepareParameterProvider, IDisposable
    {
        readonly Log Log = Log.Logger<VisitFriendsParameterProvider>();

        [Inject]
        public SocialFriendsService SocialFriendsService { private get; set; }

        public VisitFriendsParameterProvider() { }

        public void AddParametersTo(Dictionary<string, object> data)
        {
            // Both counts are queried on every call, even when TryAdd then keeps an existing
            // value.
            data.TryAdd(TrackingKeys.VisitFriends.FacebookFriends, SocialFriendsService.FacebookFriendsAmount());
            data.TryAdd(TrackingKeys.VisitFriends.PeerGroupFriends, SocialFriendsService.PeerGroupFriendsAmount());
        }

        public void Dispose() { }

        public void Prepare(Dictionary<string, object> data)
        {
            Log.Warn("Prepare is not implemented in VisitFriendsParameterProvider");
        }
    }
}
