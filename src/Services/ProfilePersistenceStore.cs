/*
 * Reads and writes the player's profile in the profile bucket of the key-value store, and fetches
 * several players' profiles in one signed GET by Facebook ids and user ids. Reads either retry
 * once or fall back to empty results, so callers mostly get a default ProfileState or an empty
 * array instead of a failure. Profiles travel as JSON that JsonUtility builds from ProfileState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using Alsanor.Services;
using Alsanor.Services.Authentication;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Network;
using Alsanor.Services.KeyValueStore;

namespace Alsanor.Adv5.Services
{
    public class ProfilePersistenceStore
    {
        /// <summary>
        /// Each of these two prefixes goes in front of every id in the query string, as built in
        /// CreateReadBucketsSbsRequest.
        /// </summary>
        private const string FbParameter = "&fb_ids[]=";
        private const string SbsParameter = "&sbs_ids[]=";
        private const string Bucket = "profile";
        private const int FormatVersion = 1;

        private readonly NLog.Log Log = NLog.Log.Logger<ProfilePersistenceStore>();
        
        public ProfilePersistenceStore()
        {
            
        }
        
        public IEnumerator<ProfileState> LoadProfileState(string userId)
        {
            Log.Info("Read SBS bucket: {0}", Bucket);
            // The first read uses a 3 second timeout. If it throws, one retry uses 6 seconds, and
            // a second failure propagates to the caller.
            return SBS.KeyValueStore.ReadFromBucket(Bucket, userId, timeOutInSeconds : 3)
                .Catch(exception => SBS.KeyValueStore.ReadFromBucket(Bucket, userId, timeOutInSeconds : 6))
                .ContinueWith(result => !result.IsEmpty() ? JsonUtility.FromJson<ProfileState>(result.Data.Data) : new ProfileState());
        }

        public IEnumerator<ProfileStatesResponse.Profile[]> LoadProfiles(string[] facebookUserIds, string[] sbsUserIds)
        {
            // The batch request gets a 20 second timeout.
            var sbsRequest = CreateReadBucketsSbsRequest(SBS.Authentication.GetUserContext(), Bucket, facebookUserIds, sbsUserIds, 20);
            return SBS.Networking.Send(sbsRequest)
                .ContinueWith(response =>
                {
                    // NotModified is treated like OK and its body is parsed too. Any other status
                    // gives an empty array, as does an exception.
                    if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.NotModified)
                    {
                        var profileStates = JsonUtility.FromJson<ProfileStatesResponse>(response.BodyString);
                        return profileStates.Profiles;
                    }

                    return new ProfileStatesResponse.Profile[]{};
                })
                .Catch(exception => new ProfileStatesResponse.Profile[]{});
        }
        
        public IEnumerator SaveProfileState(ProfileState state)
        {
            var json = JsonUtility.ToJson(state);
            Log.Info("Save SBS bucket: {0}, {1}", Bucket, json);
            // FormatVersion is sent with the write. The two-argument callback returns serverData,
            // so wherever the store asks it to pick between local and server data, the server copy
            // is kept.
            return SBS.KeyValueStore.WriteJsonToBucket(Bucket, json, FormatVersion, (data, serverData) => serverData);
        }
        
        private static SbsRequest CreateReadBucketsSbsRequest(UserContext userContext, string bucket, string[] facebookUserIds, string[] sbsUserIds, int timeout) {
            // For example, facebookUserIds {a, b} and sbsUserIds {c} give &fb_ids[]=a&fb_ids[]=b
            // and &sbs_ids[]=c. An empty array still gives the bare prefix with no value.
            var fbIds = FbParameter + string.Join(FbParameter, facebookUserIds);
            var sbsIds = SbsParameter + string.Join(SbsParameter, sbsUserIds);
            
            return new SbsRequest {
                Method = HttpMethod.GET, 
                Path = string.Format("/{0}?{1}{2}&time={3}", bucket, fbIds, sbsIds, DateTime.UtcNow.Ticks),
                UserContext = userContext, 
                UseSignature = true, 
                TimeoutInSeconds = timeout
            };
        }
    }
}
