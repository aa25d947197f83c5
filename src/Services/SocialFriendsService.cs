/*
 * Builds and caches the friend list used by social features. Facebook friends, peer-group friends
 * and the tutorial user are collected into allFriends, then matched with server profiles; Facebook
 * friends get re-keyed by SBS user id in that step. Users without an SBS id, a profile or a recent
 * enough client go no further. The rest become validFriends, ordered by island visits and then by
 * level. Further Facebook pages load afterwards and repeat the filter and sort. Init must finish
 * before loading, because every load adds the tutorial user it creates. Chapter highscores are
 * fetched lazily, once per chapter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alsanor.Coroutines;
using static Alsanor.Services.SBS;
using NLog;
using Alsanor.Adv5.Core;
using Alsanor.Semver;

namespace Alsanor.Adv5.Services
{
    public class PeerGroupUserData
    {
    }

    public class SocialFriendsService
    {
        readonly NLog.Log Log = NLog.Log.Logger<SocialFriendsService>();
        /// <summary>
        /// Chapters whose states have already been fetched and attached to friends. ResetFriends
        /// clears this list so the states are fetched again.
        /// </summary>
        private readonly List<string> loadedChapterStateIds = new List<string>();
        /// <summary>
        /// Entries are first keyed by social id. AssignProfileStates moves entries whose Facebook
        /// id matches a profile to that profile's SBS user id, so chapter-state lookups by SBS id
        /// find them.
        /// </summary>
        private readonly Dictionary<string, RemoteSocialUser> allFriends = new Dictionary<string, RemoteSocialUser>();

        /// <summary>
        /// A shared load pipeline, so concurrent callers of LoadFriendsAsync await one load instead
        /// of starting several. Only ResetFriends sets it back to null.
        /// </summary>
        private Future<IEnumerable<ISocialUser>> loadFriendsFuture;
        /// <summary>
        /// FilterValidUsers and SortFriends replace this list rather than changing it in place, so
        /// a reference obtained earlier from Friends keeps the older list.
        /// </summary>
        private List<ISocialUser> validFriends = new List<ISocialUser>();
        private LocalSocialUser meUser;
        private RemoteSocialUser tutorialUser;

        [Inject] public IFacebookService FacebookService { private get; set; }
        [Inject] public PeerGroupService PeerGroupService { private get; set; }
        [Inject] public ProfileStateService ProfileStateService { private get; set; }
        [Inject] public ChapterStateService ChapterStateService { private get; set; }
        [Inject] public SocialUserFactory SocialUserFactory { private get; set; }
        [Inject] public VisitFriendsStateService VisitFriendsStateService { private get; set; }
        [Inject] public SceneScoringConfigService SceneScoringConfigService { private get; set; }

        public IEnumerable<ISocialUser> Friends {
            get { return validFriends; }
        }

        /// <summary>
        /// Creates the local user and then the tutorial user, one after the other. Loads depend on
        /// tutorialUser being set, because AddJack adds it to every list.
        /// </summary>
        public IEnumerator Init ()
        {
            return SocialUserFactory.CreateLocalUser()
                .ContinueWith(user => meUser = user)
                .ContinueWith(() => SocialUserFactory.CreateTutorialUser())
                .ContinueWith(user => tutorialUser = user);
        }

        public void StartLoadingFriends ()
        {
            // Clearing the list makes LoadFriendsAsync take its loading branch. If a load future
            // already exists, that future is awaited and not restarted.
            validFriends.Clear();
            LoadFriendsAsync().StartAndCatch();
        }

        public IEnumerator<IEnumerable<ISocialUser>> LoadFriendsAsync ()
        {
            // A non-empty list short-circuits to yielding the current friends without contacting
            // any service.
            if (validFriends.Count == 0) {
                if (loadFriendsFuture == null) {
                    // These lists gather the ids each source finds so that the profile request can
                    // ask for all of them at once.
                    List<string> tempFacebookIds = new List<string> ();
                    List<string> tempSbsUserIds = new List<string> ();

                    loadFriendsFuture.SafeDispose();
                    // Facebook and peer-group friends load in parallel. The steps after that must
                    // stay in order: profiles need the collected ids, filtering needs the SBS ids
                    // and profiles assigned before it, and sorting needs the filtered list. The
                    // pipeline ends by paging through the remaining Facebook friends, whose result
                    // is the Friends list.
                    loadFriendsFuture = new List<Future<object>> {
                        LoadFacebookFriends(tempFacebookIds).StartAndCatch(),
                        LoadPeerGroupFriends(tempSbsUserIds).StartAndCatch()
                    }
                        .Await()
                        .ContinueWith(() => AddJack(tempSbsUserIds))
                        .ContinueWith(() => LoadSbsProfiles(tempFacebookIds, tempSbsUserIds))
                        .ContinueWith(profiles => AssignProfileStates(profiles))
                        .ContinueWith(FilterValidUsers)
                        .ContinueWith(() => SortFriends())
                        .ContinueWith(() => LoadMoreFacebookUsers())
                        .StartAndCatch<IEnumerable<ISocialUser>>();
                }
                // While validFriends is empty, every caller awaits this same future.
                return loadFriendsFuture.Await();
            }
            return Coroutines.Coroutines.Yield<IEnumerable<ISocialUser>>(Friends);
        }

        /// <summary>
        /// Starts from a full reset and loads only peer-group friends plus the tutorial user,
        /// passing no Facebook ids. After sorting, the tutorial user is moved to the front.
        /// </summary>
        public IEnumerator<IEnumerable<ISocialUser>> LoadFriendsForTutorialAsync ()
        {
            ResetFriends();
            List<string> tempSbsUserIds = new List<string>();

            loadFriendsFuture = LoadPeerGroupFriends(tempSbsUserIds)
                .ContinueWith(() => AddJack(tempSbsUserIds))
                .ContinueWith(() => LoadSbsProfiles(new List<string>(), tempSbsUserIds))
                .ContinueWith(profiles => AssignProfileStates(profiles))
                .ContinueWith(FilterValidUsers)
                .ContinueWith(() => SortFriends())
                .ContinueWith(() => PutJackOnTop())
                .ContinueWith(() => Friends)
                .StartAndCatch();

            return loadFriendsFuture.Await ();
        }

        public IEnumerator<List<ISocialUser>> LoadFriendsForScene (string chapterId, int sceneNumber)
        {
            var load = Coroutines.Coroutines.Empty ();

            if (!loadedChapterStateIds.Contains (chapterId)) {
                // Loading friends first ensures their SBS ids are known before chapter states are
                // requested for all of them. The chapter id is recorded only after the states are
                // assigned.
                load = LoadFriendsAsync ()
                        .ContinueWith (friends => ChapterStateService.LoadChapterStates (chapterId, friends.Select (user => user.GetSbsUserId ()).ToArray ()))
                        .ContinueWith (AssignChapterStates)
                        .ContinueWith (() => loadedChapterStateIds.Add (chapterId));
            }

            // Keeps friends whose highscore for this scene is valid, highest first, up to 41 of
            // them. For example, with a maximum of 1000, scores of 0, 500 and 1200 leave only the
            // 500 friend.
            return load.ContinueWith(() => validFriends
                        .Where(user => IsValidHighscore(user.GetHighScore(chapterId, sceneNumber)))
                        .OrderByDescending(user => user.GetHighScore(chapterId, sceneNumber))
                        .Take (41)
                        .ToList());
        }

        public void ResetFriends ()
        {
            // Clearing loadedChapterStateIds alongside the friends forces chapter states to be
            // fetched again for the new users.
            allFriends.Clear();
            validFriends.Clear();
            loadedChapterStateIds.Clear();
            loadFriendsFuture.SafeDispose();
            loadFriendsFuture = null;
        }

        /// <summary>
        /// Moves cyclically through validFriends. With 3 friends, the one at index 2 leads to index
        /// 0. An unknown sbsId gives FindIndex -1 and so returns the first friend.
        /// </summary>
        public ISocialUser GetNext (string sbsId)
        {
            if (!validFriends.Any()) {
                return null;
            }
            var index = validFriends.FindIndex(user => user.GetSbsUserId() == sbsId);
            int next = index + 1;
            if (next >= validFriends.Count) {
                next = 0;
            }
            return validFriends[next];
        }

        public ISocialUser GetUserBySbsUserId (string sbsUserId)
        {
            // Returns null when no valid friend has this SBS id.
            return validFriends.FirstOrDefault (friend => friend.GetSbsUserId () == sbsUserId);
        }

        public ISocialUser GetMeUser ()
        {
            return meUser;
        }

        public bool IsFacebookConnected ()
        {
            return FacebookService.IsLoggedIn();
        }

        public int FacebookFriendsAmount ()
        {
            // Counts by runtime type, so only valid friends that came from Facebook are counted.
            return validFriends.Count(user => user is FacebookUser);
        }

        public int PeerGroupFriendsAmount ()
        {
            return validFriends.Count(user => user is PeerGroupUser);
        }

        /// <summary>
        /// Friends who visited the player's island come first, ordered by visit count descending.
        /// Everyone else follows, ordered by level descending. For example, visitors with 5 and 2
        /// visits come before non-visitors at levels 9 and 4.
        /// </summary>
        private void SortFriends ()
        {
            // Visitor ids that match no valid friend resolve to null; the Intersect below drops
            // them.
            var visitors = new HashSet<ISocialUser>(VisitFriendsStateService.GetMyIslandVisitors().Select(GetUserBySbsUserId));
            var friendsInList = new HashSet<ISocialUser> (validFriends);

            var visitedFriends = visitors.Intersect (friendsInList)
                .OrderByDescending (user => VisitFriendsStateService.GetVisitsCount (user.GetSbsUserId ()));

            var notVisitedFriends = friendsInList.Except (visitors)
                .OrderByDescending (user => user.GetJuneLevel ());

            validFriends = visitedFriends.Concat (notVisitedFriends).ToList ();
        }

        private void PutJackOnTop ()
        {
            var jackId = SocialUserFactory.GetTutorialNpcSbsId();
            var jack = GetUserBySbsUserId (jackId);
            // Does nothing when the tutorial user was filtered out or never loaded.
            if (jack == null) {
                return;
            }

            validFriends.Remove (jack);
            validFriends.Insert (0, jack);
        }

        private void AddJack(List<string> ids)
        {
            AddFriend(tutorialUser, ids);
        }

        private List<ISocialUser> FilterValidUsers ()
        {
            // Rebuilds the list from every collected friend each time. Dictionary order is not a
            // display order, which is why SortFriends runs afterwards.
            validFriends = allFriends.Values
                .Where (friend => !string.IsNullOrEmpty(friend.GetSbsUserId()) && friend.HasValidProfile() && HasValidClientVersion(friend))
                .Cast<ISocialUser> ()
                .ToList ();
            Log.Info("Friends Loaded {0}, Friends Valid {1}", allFriends.Count, validFriends.Count);
            return validFriends;
        }

        /// <summary>
        /// When not logged in this returns an empty coroutine, so the parallel await in
        /// LoadFriendsAsync still completes. pageToken is forwarded as given; LoadMoreFacebookUsers
        /// passes the next-page cursor.
        /// </summary>
        private IEnumerator LoadFacebookFriends (List<string> ids, string pageToken = null)
        {
            if(!FacebookService.IsLoggedIn()) {
                return Coroutines.Coroutines.Empty();
            }
            return FacebookService.LoadFacebookFriends(pageToken).ContinueWith (loadedFriends => AddFacebookFriends (loadedFriends, ids));
        }

        private IEnumerator LoadPeerGroupFriends (List<string> ids)
        {
            return PeerGroupService.LoadFriends ()
                .ContinueWith(friends => AddPeerGroupFriends(friends, ids));
        }

        private void AddFacebookFriends (IEnumerable<FacebookUser> friends, List<string> ids)
        {
            foreach (FacebookUser friend in friends) {
                // The indexer overwrites an entry with the same id instead of throwing, but the id
                // is still appended to ids again.
                allFriends [friend.GetSocialId ()] = friend;
                ids.Add (friend.GetSocialId ());
            }
        }

        private void AddPeerGroupFriends (IEnumerable<PeerGroupUser> friends, List<string> ids)
        {
            foreach (PeerGroupUser friend in friends) {
                AddFriend (friend, ids);
            }
        }

        private void AddFriend (RemoteSocialUser friend, List<string> ids)
        {
            allFriends[friend.GetSocialId ()] = friend;
            ids.Add (friend.GetSocialId ());
        }

        /// <summary>
        /// For a profile carrying a Facebook id, the matching friend is moved from the Facebook-id
        /// key to the SBS-id key, replacing any entry already stored under that SBS id. The friend
        /// found under the SBS id then receives the SBS id and profile state. Profiles that match
        /// no friend are ignored.
        /// </summary>
        private void AssignProfileStates (IEnumerable<ProfileStatesResponse.Profile> profiles)
        {
            foreach (var profile in profiles) {
                if (!profile.FacebookId.IsNullOrEmpty()) {
                    var id = profile.FacebookId;

                    if (allFriends.ContainsKey(id)) {
                        var friend = allFriends[id];
                        allFriends.Remove(id);
                        allFriends[profile.SbsUserId] = friend;
                    }
                }

                RemoteSocialUser friendUser;
                if (allFriends.TryGetValue (profile.SbsUserId, out friendUser)) {
                    friendUser.SetSbsUserId (profile.SbsUserId);
                    friendUser.SetProfileState (profile.ProfileState);
                }
            }
        }

        private void AssignChapterStates (ChapterStateResponse[] entries)
        {
            // Entries for SBS ids that are not among the collected friends are skipped.
            foreach (ChapterStateResponse entry in entries) {
                RemoteSocialUser friendUser;
                if (allFriends.TryGetValue (entry.SbsUserId, out friendUser)) {
                    friendUser.AddChapterState(entry.ChapterState);
                }
            }
        }

        /// <summary>
        /// In the CI environment every client passes. Otherwise the version must be at least
        /// 0.19.0, so 0.18.5 is rejected and 0.19.0 is accepted.
        /// </summary>
        static bool HasValidClientVersion(ISocialUser user)
        {
            if (AppEnvironment.GetCurrent() == AppEnvironment.CI) {
                return true;
            }

            SemVersion minVersionAndroid = SemVersion.Parse("0.19.0");
            return user.GetClientVersion().CompareTo(minVersionAndroid) >= 0;
        }

        public string GetFriendName(string sbsUserId)
        {
            // Returns an empty string when the id is empty, there are no friends, or no friend
            // matches.
            if (!sbsUserId.IsNullOrEmpty () && validFriends.Any ()) {
                ISocialUser user = validFriends.Find(u => {
                    Log.Info("user " + u);
                    return u.GetSbsUserId() == sbsUserId;
                });
                if (user != null) {
                    return user.GetName ();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Keeps going while logged in and the Facebook service reports another page. Each round
        /// loads that page, requests profiles only by the new Facebook ids, assigns them, then
        /// filters and sorts again before calling itself. It finally yields Friends. The tutorial
        /// user is not moved back to the front here.
        /// </summary>
        private IEnumerator<IEnumerable<ISocialUser>> LoadMoreFacebookUsers ()
        {
            if(FacebookService.IsLoggedIn() && FacebookService.FacebookFriends.HasNextPage) {
                List<string> tempFacebookIds = new List<string> ();
                return
                LoadFacebookFriends (tempFacebookIds, FacebookService.FacebookFriends.NextPageToken)
                    .ContinueWith(() => LoadSbsProfiles(tempFacebookIds, new List<string> ()))
                    .ContinueWith(profiles => AssignProfileStates(profiles))
                    .ContinueWith(() =>
                    {
                        FilterValidUsers();
                        SortFriends();
                    })
                    .ContinueWith(() => LoadMoreFacebookUsers());
            }

            return Coroutines.Coroutines.Yield<IEnumerable<ISocialUser>>(Friends);
        }

        private IEnumerator<ProfileStatesResponse.Profile[]> LoadSbsProfiles(List<string> facebookIds, List<string> sbsUserIds)
        {
            return ProfileStateService.LoadProfiles(facebookIds.ToArray(), sbsUserIds.ToArray());
        }

        private bool IsValidHighscore(long highscore)
        {
            // The valid range excludes 0 and includes the maximum. With a maximum of 1000, both 1
            // and 1000 pass, while 0 and 1001 do not.
            return 0 < highscore && highscore <= SceneScoringConfigService.GetMaximumHighscore();
        }

    }
}
