using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Journal
{
    /// <summary>
    /// Scene references: the book Animator and the dispatcher whose events mark flip progress.
    /// </summary>
    public class JournalBookView : MonoBehaviour
    {
        public Animator Animator;
        public AnimationEventDispatcher AnimationEventDispatcher;
    }
}
