/*
 * Adapts a Promise<T> into an IEnumerator<T> so that code which steps enumerators can wait on it.
 * JoinPromise wraps the promise, and each MoveNext polls the promise's state until it is fulfilled
 * or failed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Promises;

namespace Alsanor.Coroutines
{
    public static class CoroutinesBridge
    {
        public static IEnumerator<T> JoinPromise<T>(this Promise<T> promise)
        {
            return new PromiseYieldOperation<T>(promise);
        }

        private class PromiseYieldOperation<T> : IEnumerator<T>
        {
            private Promise<T> _promise;
            private T _result;

            public PromiseYieldOperation(Promise<T> promise)
            {
                _promise = promise;
            }

            /// <summary>
            /// While the promise is unfulfilled this keeps returning true, and Current stays
            /// default(T). On fulfilment it copies the result, drops the promise and returns true
            /// once more, so the result can be read from Current. The next call then finds a null
            /// promise and returns false. A failed promise rethrows its error from MoveNext.
            /// </summary>
            public bool MoveNext()
            {
                if (_promise == null)
                {
                    return false;
                }

                switch (_promise.state)
                {
                    case PromiseState.Unfulfilled:
                        return true;
                    case PromiseState.Fulfilled:
                        _result = _promise.result;
                        _promise = null;
                        return true;
                    case PromiseState.Failed:
                        throw _promise.error;
                    default:
                        throw new Exception("Unexpected promise state: " + _promise.state);
                }
            }

            public void Reset()
            {
                throw new NotSupportedException();
            }
            
            T IEnumerator<T>.Current { get { return _result; } }

            public object Current
            {
                get { return _result; }
            }

            public void Dispose()
            {
                _promise = null;
            }
        }
    }
}
