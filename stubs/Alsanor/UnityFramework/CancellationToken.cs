// Replacement for the maker's Alsanor.UnityFramework cancellation: a token canceled by Cancel() or, when made for an
// engine object (GameObject or component), once that object is destroyed.
using UnityEngine;

namespace Alsanor.UnityFramework
{
    public class CancellationToken
    {
        private readonly Object owner;
        private bool canceled;

        public CancellationToken()
        {
        }

        public CancellationToken(Object owner)
        {
            this.owner = owner;
        }

        // A destroyed engine object compares equal to null (Unity's ==); a token without owner has none to watch.
        public bool IsCanceled
        {
            get { return canceled || (owner is not null && owner == null); }
        }

        public void Cancel()
        {
            canceled = true;
        }
    }

    public static class GameObjectCancelation
    {
        public static CancellationToken CreateCancelationToken(Object owner)
        {
            return new CancellationToken(owner);
        }
    }
}
