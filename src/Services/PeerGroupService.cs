/*
 * Loads the player's peer group and turns its members into PeerGroupUser objects. LoadFriends
 * fetches the stored group, or registers one when the social state has none. It then downloads the
 * localised peer names, drops the player's own entry and builds one user per remaining peer. Each
 * peer gets avatar and name indexes drawn from a Random seeded by its id's hash, and pairs already
 * handed out by this instance are avoided. Any failure in the chain yields an empty array.
 */
using System.Collections.Generic;
using NLog;
using Alsanor.Adv5.Core;
using Alsanor.CoreServices.Utilities.RequestCache;
using Alsanor.PeerGroups;
using Alsanor.Services.Core.Network.Unity;
using static Alsanor.Services.SBS;
using Alsanor.Coroutines;
using System;
using System.Linq;

namespace Alsanor.Adv5.Services
{
	public class PeerGroupService
	{
		private readonly Log Log = Log.Logger<PeerGroupService>();

		/// <summary>
		/// Passed to each register and get-peer-group request.
		/// </summary>
		private const int PeerGroupTimeout = 10;

		/// <summary>
		/// Pairs handed out so far by this instance; nothing here clears it, so it spans every
		/// LoadFriends call.
		/// </summary>
		private readonly HashSet<CombinedId> peersCombinedIds = new HashSet<CombinedId>();
        private PeerGroups.PeerGroupService service;
	    /// <summary>
	    /// Reseeded for each peer, so its draws depend only on that peer's id hash and the retry
	    /// steps.
	    /// </summary>
	    private Random random;

		[Inject]
		public LocalisationService LocalisationService { private get; set; }

		[Inject]
		public SocialStateService SocialStateService { private get; set; }

		[Inject]
		public IGameStateService GameStateService { private get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		public SocialUserFactory SocialUserFactory { private get; set; }

		public void Init()
		{
            // Init must run before LoadFriends; requests go through an in-memory request cache.
            service = new PeerGroups.PeerGroupService(new SbsNetworkingUnityWebRequest(AppEnvironment.GetCurrent().SBSGameId, new RequestCache(new InMemoryStorageStrategy())), Authentication);
		}

		public IEnumerator<PeerGroupUser[]> LoadFriends()
		{
			return RegisterOrGetPeerGroup()
				.ContinueWith(LoadUsersFromPeerGroup)
				.Catch(exception =>
				{
					Log.Warn("could not fetch peer groups");
					return new List<PeerGroupUser>();
				})
				.ContinueWith(peers => peers.ToArray());
		}

		private IEnumerator<PeerGroupResponse<PeerGroupUserData>> RegisterOrGetPeerGroup()
		{
			// A stored group means it is fetched; otherwise the player is registered into a group
			// keyed by language iso code.
			return !SocialStateService.PeerGroupStateService.HasPeerGroup() ? Register() :
                service.GetPeerGroup<PeerGroupUserData>(PeerGroupTimeout);
		}

		private IEnumerator<PeerGroupResponse<PeerGroupUserData>> Register()
		{
			return service
				.Register(GetGroupByData(), new PeerGroupUserData(), PeerGroupTimeout)
				.ContinueWith(
					response =>
					{
						// Only a non-empty group id is saved, so a response without one leads to
						// registering again on the next load.
						if (!string.IsNullOrEmpty(response.GroupId))
						{
							GameStateService.Save(() => SocialStateService.PeerGroupStateService.SetPeerGroup(response.GroupId));
						}

						return response;
					});
		}

		private IEnumerator<List<PeerGroupUser>> LoadUsersFromPeerGroup(PeerGroupResponse<PeerGroupUserData> response)
		{
			// The locale download runs first because peer names must be loaded before users are
			// built; the player's own peer is then removed and all users are created together.
			return InjectionFactory
				.Create<DownloadPeerNamesLocalesCommand>()
				.Execute()
				.ContinueWith(() => FilterPlayerFromPeerGroup(response))
				.ContinueWith(peers =>
					Coroutines.Coroutines.StartAllAndAwait(
						peers,
						peer => CreatePeerGroupUser(peer.SbsUserId)
					));
		}

		private IEnumerator<PeerGroupUser> CreatePeerGroupUser(string sbsUserId)
		{
		    // Seeding with the id's hash makes the draws repeat for the same hash value.
		    random = new Random(sbsUserId.GetHashCode());

            var peerAvatarIndex = GetNextDeterminedAvatarIndex();
            var peerNameIndex = GetNextDeterminedNameIndex();

	        // Retries at most sbsUserId.Length times, then keeps the pair even if it still
	        // collides. CombinedId equality looks only at the name index, so a retry happens
	        // whenever the name index is taken.
	        for (int i = 0; peersCombinedIds.Contains(new CombinedId(peerAvatarIndex, peerNameIndex)) && i < sbsUserId.Length; i++)
	        {
                UpdateNextDeterminedValues(sbsUserId, i);

                peerAvatarIndex = GetNextDeterminedAvatarIndex();
                peerNameIndex = GetNextDeterminedNameIndex();
            }

            // Adding a pair already present leaves the set unchanged.
            peersCombinedIds.Add(new CombinedId(peerAvatarIndex, peerNameIndex));

            return SocialUserFactory.CreatePeerGroupUser(sbsUserId, peerAvatarIndex, peerNameIndex);
        }

        private int GetNextDeterminedNameIndex()
	    {
            return random.Next(0, SocialUserFactory.PeerNamesCount);
	    }

        private int GetNextDeterminedAvatarIndex()
	    {
            return random.Next(0, SocialUserFactory.PeerAvatarsCount);
        }

        private void UpdateNextDeterminedValues(string sbsUserId, int searchIndex)
	    {
	        // The character's code is the number of draws skipped; for example, 'a' (code 97)
	        // advances the generator 97 times before the next avatar and name draws.
	        var loopCount = Convert.ToInt32( sbsUserId[searchIndex] );

            for (int j = 0; j < loopCount; j++)
            {
                random.Next(0, 100);
            }
        }

        private Dictionary<string, string> GetGroupByData()
		{
			return new Dictionary<string, string>
			{
				{"lang", LocalisationService.CurrentLanguage.ToIsoCode()}
			};
		}

		/// <summary>
		/// Compares each peer's SbsUserId with the authenticated user's id and keeps only the other
		/// peers.
		/// </summary>
		private static List<Peer<PeerGroupUserData>> FilterPlayerFromPeerGroup(PeerGroupResponse<PeerGroupUserData> response)
		{
			var sbsUserId = Authentication.GetUserContext().user_id;
			return response.Peers.Where(peer => peer.SbsUserId != sbsUserId).ToList();
		}

		/// <summary>
		/// Key for the used-pair set; ToString shows both indexes, but equality and hash use only
		/// nameIndex.
		/// </summary>
		private class CombinedId
		{
			private readonly int avatarIndex;
			private readonly int nameIndex;

			public CombinedId(int avatarIndex, int nameIndex)
			{
				this.avatarIndex = avatarIndex;
				this.nameIndex = nameIndex;
			}

			public override string ToString()
			{
				return string.Format("{0}.{1}", avatarIndex, nameIndex);
			}

			public override bool Equals(object obj)
			{
				var t = obj as CombinedId;
				return t != null && t.nameIndex.Equals(nameIndex);
			}

			public override int GetHashCode()
			{
				return nameIndex.GetHashCode();
			}
		}
	}
}
