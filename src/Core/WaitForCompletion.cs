/*
 * Flag-based waits for coroutines: Await yields once per step until Complete is called, and Reset
 * clears the flag for reuse. The generic version yields default(T) while waiting, then the stored
 * result as its last value.
 */
using System.Collections;
using System.Collections.Generic;

namespace Alsanor.Adv5.Core
{
    public class WaitForCompletion
    {
        public bool IsComplete { get; private set; }

        public void Complete()
        {
            IsComplete = true;
        }

        public IEnumerator Await()
        {
            while (!IsComplete)
            {
                yield return null;
            }
        }

        public void Reset()
        {
            IsComplete = false;
        }
    }

    public class WaitForCompletion<T>
    {
        public T Result { get; private set; }
        public bool IsComplete { get; private set; }

        public void Complete(T result)
        {
            IsComplete = true;
            Result = result;
        }

        public IEnumerator<T> Await()
        {
            while (!IsComplete)
            {
                yield return default(T);
            }
            
            yield return Result;
        }

        /// <summary>
        /// If Reset runs while a coroutine is still awaiting, that coroutine keeps waiting for the
        /// next Complete.
        /// </summary>
        public void Reset()
        {
            IsComplete = false;
            Result = default(T);
        }
    }
}
