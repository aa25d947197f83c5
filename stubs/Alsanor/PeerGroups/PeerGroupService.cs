// Replacement for the maker's Alsanor.PeerGroups (the server that groups players with peers to visit): a
// registration (group and the user's data) is a JSON file under <data folder>/peergroups/<user id>.json; the peers
// are the other SBS users on this machine that are Facebook friends of the signed-in player (the Facebook stand-in's
// friends setting), so without Facebook friends there are none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsanor.Services.Authentication;
using Alsanor.Services.Core.Network;
using Alsanor.Services.StandIn;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine.StandIn;

namespace Alsanor.PeerGroups
{
    public class Peer<T>
    {
        public string SbsUserId;
        public T Data;
    }

    public class PeerGroupResponse<T>
    {
        public string GroupId;
        public List<Peer<T>> Peers = new List<Peer<T>>();
    }

    public class PeerGroupService
    {
        private readonly SbsAuthentication authentication;

        public PeerGroupService(ISbsNetworking networking, SbsAuthentication authentication)
        {
            this.authentication = authentication;
        }

        public IEnumerator<PeerGroupResponse<T>> Register<T>(Dictionary<string, string> groupBy, T data, int timeoutInSeconds)
        {
            var groupId = string.Join("&", groupBy.OrderBy(pair => pair.Key).Select(pair => pair.Key + "=" + pair.Value));
            return Answer<T>(user =>
            {
                Directory.CreateDirectory(Path.GetDirectoryName(RegistrationPath(user)));
                var registration = new JObject { ["group_id"] = groupId, ["data"] = JToken.FromObject(data) };
                File.WriteAllText(RegistrationPath(user), registration.ToString());
            });
        }

        public IEnumerator<PeerGroupResponse<T>> GetPeerGroup<T>(int timeoutInSeconds)
        {
            return Answer<T>(null);
        }

        // Completes once the Facebook stand-in has answered for the friends; fails while no SBS user is signed in.
        private IEnumerator<PeerGroupResponse<T>> Answer<T>(Action<string> register)
        {
            var user = authentication.GetUserContext()?.user_id;
            if (string.IsNullOrEmpty(user))
            {
                throw new InvalidOperationException("not authenticated with SBS");
            }

            register?.Invoke(user);
            IGraphResult friends = null;
            FB.API("me/friends", Facebook.Unity.HttpMethod.GET, result => friends = result);
            while (friends == null)
            {
                yield return null;
            }

            var friendIds = string.IsNullOrEmpty(friends.Error)
                ? JObject.Parse(friends.RawResult)["data"].Select(friend => (string)friend["id"])
                : Enumerable.Empty<string>();
            var sbsUsers = SbsServer.LoadTable("facebook");
            yield return new PeerGroupResponse<T>
            {
                GroupId = (string)Registration(user)?["group_id"],
                Peers = friendIds.Where(sbsUsers.ContainsKey).Select(id => sbsUsers[id]).Where(id => id != user).Distinct()
                    .Select(id => new Peer<T> { SbsUserId = id, Data = Registration(id)?["data"] is JToken peerData ? peerData.ToObject<T>() : default })
                    .ToList()
            };
        }

        private static JObject Registration(string user)
        {
            var path = RegistrationPath(user);
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : null;
        }

        private static string RegistrationPath(string user)
        {
            return Path.Combine(Folders.Persistent, "peergroups", user + ".json");
        }
    }
}
