// The game's coroutine framework (Alsanor.Coroutines): the engine that runs a chain step by step on the player loop,
// runs every IEnumerator a step yields inside it (so values and errors come back to the chain) and passes on to the
// loop only what it waits on (null, yield instructions, plain values: one frame each).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.Coroutines
{
    // A coroutine that knows its value when done (the value an IEnumerator<T> hands on).
    public interface IResult
    {
        object Result { get; }
    }

    public sealed class Flow : IEnumerator, IResult
    {
        private readonly List<IEnumerator> stack = new List<IEnumerator>();
        private readonly List<object> values = new List<object>();

        public Flow(IEnumerator routine)
        {
            if (routine != null)
            {
                stack.Add(routine);
                values.Add(null);
            }
        }

        public object Current { get; private set; }

        // The value of the routine: its last yielded value, or the value of the last routine it yielded.
        public object Result { get; private set; }

        public bool MoveNext()
        {
            while (stack.Count > 0)
            {
                int top = stack.Count - 1;
                IEnumerator routine = stack[top];
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch
                {
                    Dispose();
                    throw;
                }

                if (!more)
                {
                    object value = routine is IResult done ? done.Result : values[top];
                    stack.RemoveAt(top);
                    values.RemoveAt(top);
                    if (top == 0)
                    {
                        Result = value;
                        Current = null;
                        return false;
                    }

                    values[top - 1] = value;
                    continue;
                }

                object item = routine.Current;
                if (item is IEnumerator nested)
                {
                    stack.Add(nested);
                    values.Add(null);
                    continue;
                }

                values[top] = item;
                Current = item;
                return true;
            }

            return false;
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }

        // Ends the routines still running (their finally blocks run); an awaited future is shared and goes on.
        public void Dispose()
        {
            for (int i = stack.Count - 1; i >= 0; i--)
            {
                if (!(stack[i] is Future))
                {
                    (stack[i] as IDisposable)?.Dispose();
                }
            }

            stack.Clear();
            values.Clear();
        }

        public static bool IsWait(object item)
        {
            return item is YieldInstruction || item is IEnumerator;
        }

        public static T As<T>(object value)
        {
            return value == null ? default(T) : (T)value;
        }
    }

    // A value handed on as it is, not waited on.
    public sealed class Plain
    {
        public readonly object Value;

        public Plain(object value)
        {
            Value = value;
        }
    }

    // One link of a chain: runs its source, then what follows it ('then': gets the source's value and returns the new
    // value, a yield instruction to wait on or the next IEnumerator to run); an error of the source goes to 'onError'
    // (same forms) when there is one, else on to the caller.
    public sealed class Chain<T> : IEnumerator<T>, IResult
    {
        private Flow flow;
        private Func<object, object> then;
        private Func<Exception, object> onError;
        private object wait;

        public Chain(IEnumerator source, Func<object, object> then, Func<Exception, object> onError = null)
        {
            this.flow = new Flow(source);
            this.then = then;
            this.onError = onError;
        }

        public object Result { get; private set; }

        public object Current { get; private set; }

        T IEnumerator<T>.Current
        {
            get { return Flow.As<T>(Result); }
        }

        public bool MoveNext()
        {
            while (flow != null)
            {
                bool more;
                try
                {
                    more = flow.MoveNext();
                }
                catch (Exception exception) when (onError != null)
                {
                    Func<Exception, object> handle = onError;
                    onError = null;
                    then = null;
                    flow = null;
                    Follow(handle(exception));
                    continue;
                }

                if (more)
                {
                    Current = flow.Current;
                    return true;
                }

                Result = flow.Result;
                flow = null;
                onError = null;
                if (then != null)
                {
                    Func<object, object> next = then;
                    then = null;
                    Follow(next(Result));
                }
            }

            if (wait != null)
            {
                Current = wait;
                wait = null;
                return true;
            }

            Current = null;
            return false;
        }

        private void Follow(object next)
        {
            if (next is Plain plain)
            {
                Result = plain.Value;
                return;
            }

            if (next is IEnumerator routine)
            {
                flow = new Flow(routine);
                return;
            }

            Result = next;
            if (Flow.IsWait(next))
            {
                wait = next;
            }
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }

        public void Dispose()
        {
            flow?.Dispose();
            flow = null;
            then = null;
            onError = null;
        }
    }
}
