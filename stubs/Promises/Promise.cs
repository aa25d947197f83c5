// Stand-in for the Promises library the game uses: a Promise<T> that is fulfilled with a result or fails with an
// error once, and the callback delegate types of its two outcomes.
using System;

namespace Promises
{
    public enum PromiseState
    {
        Unfulfilled,
        Fulfilled,
        Failed
    }

    public class Promise<T>
    {
        public delegate void Fulfilled(T result);
        public delegate void Failed(Exception error);

        public PromiseState state { get; private set; }
        public T result { get; private set; }
        public Exception error { get; private set; }

        public void Fulfill(T result)
        {
            Settle();
            this.result = result;
            state = PromiseState.Fulfilled;
        }

        public void Fail(Exception error)
        {
            Settle();
            this.error = error;
            state = PromiseState.Failed;
        }

        private void Settle()
        {
            if (state != PromiseState.Unfulfilled)
            {
                throw new InvalidOperationException("Promise already " + state);
            }
        }
    }
}
