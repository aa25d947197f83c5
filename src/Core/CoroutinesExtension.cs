/*
 * Starts an enumerator through Catch and Start, with a handler that forwards any exception to
 * GlobalErrorHandler.Instance, and returns the Future. The generic overload adds Cast<T> so the
 * Future carries T.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Core
{
    public static class CoroutinesExtension
    {
        public static Future<object> StartAndCatch(this IEnumerator enumerator)
        {
            return enumerator.Catch(exception => { GlobalErrorHandler.Instance.HandleError(exception); })
                             .Start();
        }

        public static Future<T> StartAndCatch<T>(this IEnumerator<T> enumerator)
        {
            return enumerator.Catch(exception => { GlobalErrorHandler.Instance.HandleError(exception); })
                             .Cast<T>()
                             .Start();
        }
    }
}
