/*
 * Holds one page of a Facebook friends response as Unity-serializable fields: a user array plus a
 * paging block with before/after cursors and a next marker. Pages can also be folded together.
 * FacebookFriends reads and writes the paging values through PagingInfo and CursorInfo. MergeState
 * appends another page's users and takes over that page's cursors and next flag, so merging pages
 * in order leaves the object describing the newest page. PagingInfo reduces its next string to a
 * bool.
 */
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    [System.Serializable]
    public class FacebookFriends
    {
        [SerializeField]
        private FacebookUser[] data = new FacebookUser[0];

        [SerializeField]
        private PagingInfo paging = new PagingInfo();

        public bool HasNextPage
        {
            get { return paging.Next; }
            private set { paging.Next = value; }
        }

        public string NextPageToken
        {
            get { return paging.Cursors.NextPageToken; }
            private set { paging.Cursors.NextPageToken = value; }
        }

        public string PreviousPageToken
        {
            get { return paging.Cursors.PreviousPageToken; }
            private set { paging.Cursors.PreviousPageToken = value; }
        }

        public FacebookUser[] Friends
        {
            get { return data; }
            private set { data = value; }
        }

        public void MergeState(FacebookFriends other)
        {
            // Earlier users stay first and the other page's users follow; users appearing on both
            // pages are kept twice.
            Friends = Friends.Concat(other.Friends).ToArray();
            // The cursors and the next flag are replaced rather than combined, because only the
            // most recently merged page decides what can be requested next.
            NextPageToken = other.NextPageToken;
            PreviousPageToken = other.PreviousPageToken;
            HasNextPage = other.HasNextPage;
        }
    }

    [System.Serializable]
    public class PagingInfo
    {
        [SerializeField]
        private CursorInfo cursors = new CursorInfo();

        [SerializeField]
        private string next;

        public CursorInfo Cursors
        {
            get { return cursors; }
        }

        public bool Next
        {
            // Only emptiness matters: any non-empty next value means another page exists.
            get { return !next.IsNullOrEmpty(); }
            // True stores a placeholder string, since the getter only tests it for emptiness;
            // false stores null.
            set { next = value ? "next" : null; }
        }
    }

    [System.Serializable]
    public class CursorInfo
    {
        [SerializeField]
        private string before;

        [SerializeField]
        private string after;

        public string NextPageToken
        {
            // The serialized after cursor is the token for the next page, and before is the token
            // for the previous one.
            get { return after; }
            set { after = value; }
        }

        public string PreviousPageToken
        {
            get { return before; }
            set { before = value; }
        }
    }
}
