// Replacement for the maker's identity service (Alsanor.Services.Identity): associates the local SBS user with a
// Facebook user in the in-process backend; when that Facebook user belongs to another SBS user who has saved data,
// the caller's merge handler picks the user to keep.
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanor.Services.Api;
using Alsanor.Services.Core.Network;
using Alsanor.Services.StandIn;
using UnityEngine.StandIn;

namespace Alsanor.Services.Identity
{
    public enum IdentityResult
    {
        AssociationSuccess,
        AssociationError,
        MergeSuccess,
        MergeError
    }

    public class FacebookIdentityService
    {
        // The backend stand-in is reached in-process; the networking the callers hand in is not needed.
        public FacebookIdentityService(ISbsNetworking networking)
        {
        }

        // mergeHandler(localUserId, remoteUserId) completes with the id of the user to keep.
        public IEnumerator<IdentityResult> AssociateWithFacebook(string facebookUserId, string accessToken,
            Func<string, string, IEnumerator<string>> mergeHandler, int timeoutInSeconds)
        {
            return new Routine<IdentityResult>(Run(facebookUserId, mergeHandler));
        }

        private IEnumerator Run(string facebookUserId, Func<string, string, IEnumerator<string>> mergeHandler)
        {
            yield return null;
            var local = SBS.Authentication.GetUserContext();
            if (local == null || string.IsNullOrEmpty(facebookUserId))
            {
                yield return IdentityResult.AssociationError;
                yield break;
            }
            var owners = SbsServer.LoadTable("facebook");
            owners.TryGetValue(facebookUserId, out var remote);
            if (remote == null || remote == local.user_id || !SbsServer.HasData(remote))
            {
                Associate(facebookUserId, local.user_id);
                yield return IdentityResult.AssociationSuccess;
                yield break;
            }

            // The handler runs its own steps (popups); its waits are passed on, a failure of it is a merge error.
            var choice = mergeHandler(local.user_id, remote);
            while (true)
            {
                bool more;
                try
                {
                    more = choice.MoveNext();
                }
                catch (Exception)
                {
                    more = false;
                    choice = null;
                }
                if (!more) break;
                yield return ((IEnumerator)choice).Current;
            }
            var kept = choice?.Current;
            if (kept != local.user_id && kept != remote)
            {
                yield return IdentityResult.MergeError;
                yield break;
            }
            Associate(facebookUserId, kept);
            if (kept == remote)
            {
                SBS.Authentication.CredentialsStorage.SaveCredentials(new SbsCredentials { user_id = remote, device_id = local.device_id });
            }
            yield return IdentityResult.MergeSuccess;
        }

        private static void Associate(string facebookUserId, string userId)
        {
            var owners = SbsServer.LoadTable("facebook");
            owners[facebookUserId] = userId;
            SbsServer.SaveTable("facebook", owners);
        }
    }
}
