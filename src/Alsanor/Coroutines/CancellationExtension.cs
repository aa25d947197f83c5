// The game's coroutine framework (Alsanor.Coroutines): start a coroutine and await it until a cancellation token
// (Alsanor.UnityFramework) is canceled, which stops it.
using System.Collections;
using Alsanor.UnityFramework;

namespace Alsanor.Coroutines
{
    public static class CancellationExtension
    {
        public static IEnumerator StartAndAwait(this IEnumerator enumerator, CancellationToken token)
        {
            return Await(enumerator.Start(), token);
        }

        private static IEnumerator Await(Future future, CancellationToken token)
        {
            while (!future.IsCompleted)
            {
                if (token.IsCanceled)
                {
                    future.Cancel();
                    yield break;
                }

                yield return null;
            }

            // Rethrows the error of a failed coroutine.
            yield return future;
        }
    }
}
