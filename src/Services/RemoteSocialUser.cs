/*
 * Base class for friends loaded from a server. Subclasses supply the name and picture. This class
 * keeps the social id plus state that SocialFriendsService attaches later: the SBS user id, the
 * profile state and per-chapter states. Level and client version read profileState, so they depend
 * on SetProfileState having been called, and HasValidProfile reports whether it has. Chapter
 * states are keyed by chapter id.
 */
using System.Collections.Generic;
using Alsanor.Semver;
using UnityEngine;

namespace Alsanor.Adv5.Services
{
    [System.Serializable]
    public abstract class RemoteSocialUser : ISocialUser
    {
        /// <summary>
        /// Stays null until SocialFriendsService matches this user to a server profile; friends
        /// without it are filtered out.
        /// </summary>
        private string sbsUserId;
        private int visitCount;
        private ProfileState profileState;
        private Dictionary<string, ChapterState> chapterStates = new Dictionary<string, ChapterState>();

        [SerializeField] protected string id;

        public abstract string GetName ();
        public abstract string GetPictureUrl ();

        public string GetSocialId ()
        {
            return id;
        }

        public string GetSbsUserId ()
        {
            return sbsUserId;
        }

        public void SetSbsUserId (string sbsUserId)
        {
            this.sbsUserId = sbsUserId;
        }

        public int GetJuneLevel ()
        {
            return profileState.JuneLevel;
        }

        public SemVersion GetClientVersion ()
        {
            return SemVersion.Parse(profileState.Version);
        }

        public void SetProfileState (ProfileState state)
        {
            profileState = state;
        }

        public void AddChapterState (ChapterState state)
        {
            // Dictionary.Add throws if the same chapter id is added twice for one user.
            // SocialFriendsService loads each chapter only once to avoid this.
            chapterStates.Add(state.Id, state);
        }

        public bool HasValidProfile ()
        {
            return profileState != null;
        }

        public virtual long GetHighScore(string chapterId, int sceneNumber)
        {
            // sceneNumber is 1-based, so scene 3 reads Highscores[2]. A chapter with no loaded
            // state gives 0.
            return chapterStates.ContainsKey(chapterId) ? chapterStates[chapterId].Highscores[sceneNumber - 1] : 0;
        }
    }
}
