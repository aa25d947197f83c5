// The game's helpers on DOTween tweens (Alsanor.Adv5.Core): await a tween in a coroutine chain, kill it if running.
using System.Collections;
using Alsanor.Coroutines;
using DG.Tweening;

namespace Alsanor.Adv5.Core
{
    public static class DOTweenExtensions
    {
        // Waits until the tween has completed (or was killed).
        public static IEnumerator Await(this Tween tween)
        {
            return Coroutines.Coroutines.Yield(tween.WaitForCompletion());
        }

        // Kills a running tween; a missing or finished one is left alone.
        public static void SafeKill(this Tween tween, bool complete = false)
        {
            if (tween != null)
            {
                tween.Kill(complete);
            }
        }
    }
}
