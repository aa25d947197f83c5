// The game's coroutine framework (Alsanor.Coroutines): Future (a started chain, completed with its value or its
// error; awaiting a failed future rethrows the error) and CoroutineRunner, the object that runs started chains.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Alsanor.Coroutines
{
    public class Future : CustomYieldInstruction, IResult, IDisposable
    {
        private Coroutine coroutine;
        private Flow flow;

        public bool IsCompleted { get; private set; }

        public bool IsCancelled { get; private set; }

        public Exception Error { get; private set; }

        public object Result { get; private set; }

        // Yielding a future waits until it is done (a cancelled one never is).
        public override bool keepWaiting
        {
            get
            {
                ThrowIfFailed();
                return !IsCompleted;
            }
        }

        public IEnumerator Yield()
        {
            return new Chain<object>(this, null);
        }

        public void Complete(object result)
        {
            if (IsCompleted || IsCancelled)
            {
                return;
            }

            Result = result;
            IsCompleted = true;
        }

        public void Fail(Exception error)
        {
            Error = error;
            Complete(null);
        }

        // Stops the chain; whoever awaits it keeps waiting, as for a stopped Unity coroutine.
        public void Cancel()
        {
            if (IsCompleted || IsCancelled)
            {
                return;
            }

            IsCancelled = true;
            CoroutineRunner.Stop(coroutine);
            flow?.Dispose();
        }

        public void Dispose()
        {
            Cancel();
        }

        private void ThrowIfFailed()
        {
            if (Error != null)
            {
                ExceptionDispatchInfo.Capture(Error).Throw();
            }
        }

        public void Run(IEnumerator routine)
        {
            flow = new Flow(routine);
            coroutine = CoroutineRunner.Run(Body());
        }

        private IEnumerator Body()
        {
            while (!IsCancelled)
            {
                bool more;
                try
                {
                    more = flow.MoveNext();
                }
                catch (Exception exception)
                {
                    Fail(exception);
                    Debug.LogException(exception);
                    yield break;
                }

                if (!more)
                {
                    Complete(flow.Result);
                    yield break;
                }

                yield return flow.Current;
            }
        }
    }

    public class Future<T> : Future
    {
        public T Value
        {
            get { return Flow.As<T>(Result); }
        }

        public IEnumerator<T> Await()
        {
            return new Chain<T>(this, null);
        }
    }

    public class CoroutineRunner : MonoBehaviour
    {
        private static CoroutineRunner instance;

        public static Coroutine Run(IEnumerator routine)
        {
            if (instance == null)
            {
                var gameObject = new GameObject("CoroutineRunner");
                DontDestroyOnLoad(gameObject);
                instance = gameObject.AddComponent<CoroutineRunner>();
            }

            return instance.StartCoroutine(routine);
        }

        public static void Stop(Coroutine coroutine)
        {
            if (instance != null && coroutine != null)
            {
                instance.StopCoroutine(coroutine);
            }
        }

        // Stops every running chain (before a reload or after a fatal error).
        public static void Shutdown()
        {
            if (instance != null)
            {
                instance.StopAllCoroutines();
                Destroy(instance.gameObject);
                instance = null;
            }
        }
    }
}
