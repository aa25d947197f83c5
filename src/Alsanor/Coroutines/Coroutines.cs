// The game's coroutine framework (Alsanor.Coroutines): chains of coroutines built with extension methods on
// IEnumerator / IEnumerator<T> (ContinueWith, Catch, OnComplete, Cast, Start...). A step gets the value of the step
// before it; an error skips the steps up to the nearest Catch. Start runs a chain on the CoroutineRunner.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Alsanor.Coroutines
{
    public static class Coroutines
    {
        public static IEnumerator Empty()
        {
            return new Chain<object>(null, null);
        }

        // A coroutine whose value is 'value' (it waits on it first when it is a yield instruction).
        public static IEnumerator<T> Yield<T>(T value)
        {
            return new Chain<T>(null, _ => value);
        }

        public static IEnumerator<T> Cast<T>(this IEnumerator enumerator)
        {
            return new Chain<T>(enumerator, null);
        }

        public static IEnumerator ContinueWith(this YieldInstruction wait, Action next)
        {
            return Yield(wait).ContinueWith(next);
        }

        public static IEnumerator<R> ContinueWith<R>(this YieldInstruction wait, Func<IEnumerator<R>> next)
        {
            return Yield(wait).ContinueWith(next);
        }

        public static IEnumerator ContinueWith(this IEnumerator enumerator, Action next)
        {
            return new Chain<object>(enumerator, _ =>
            {
                next();
                return null;
            });
        }

        public static IEnumerator<R> ContinueWith<R>(this IEnumerator enumerator, Func<R> next)
        {
            return new Chain<R>(enumerator, _ => next());
        }

        public static IEnumerator ContinueWith(this IEnumerator enumerator, Func<IEnumerator> next)
        {
            return new Chain<object>(enumerator, _ => next());
        }

        public static IEnumerator<R> ContinueWith<R>(this IEnumerator enumerator, Func<IEnumerator<R>> next)
        {
            return new Chain<R>(enumerator, _ => next());
        }

        public static IEnumerator ContinueWith<T>(this IEnumerator<T> enumerator, Action<T> next)
        {
            return new Chain<object>(enumerator, value =>
            {
                next(Flow.As<T>(value));
                return null;
            });
        }

        public static IEnumerator<R> ContinueWith<T, R>(this IEnumerator<T> enumerator, Func<T, R> next)
        {
            return new Chain<R>(enumerator, value => next(Flow.As<T>(value)));
        }

        public static IEnumerator ContinueWith<T>(this IEnumerator<T> enumerator, Func<T, IEnumerator> next)
        {
            return new Chain<object>(enumerator, value => next(Flow.As<T>(value)));
        }

        public static IEnumerator<R> ContinueWith<T, R>(this IEnumerator<T> enumerator, Func<T, IEnumerator<R>> next)
        {
            return new Chain<R>(enumerator, value => next(Flow.As<T>(value)));
        }

        // After a caught error the chain goes on without a value.
        public static IEnumerator Catch(this IEnumerator enumerator, Action<Exception> handler)
        {
            return new Chain<object>(enumerator, null, exception =>
            {
                handler(exception);
                return null;
            });
        }

        public static IEnumerator Catch(this IEnumerator enumerator, Func<Exception, IEnumerator> handler)
        {
            return new Chain<object>(enumerator, null, exception => handler(exception));
        }

        public static IEnumerator<T> Catch<T>(this IEnumerator<T> enumerator, Func<Exception, T> handler)
        {
            return new Chain<T>(enumerator, null, exception => handler(exception));
        }

        public static IEnumerator<T> Catch<T>(this IEnumerator enumerator, Func<Exception, IEnumerator<T>> handler)
        {
            return new Chain<T>(enumerator, null, exception => handler(exception));
        }

        // Lets 'handler' see the error, which then goes on to the caller.
        public static IEnumerator CatchAndThrow(this IEnumerator enumerator, Action<Exception> handler)
        {
            return enumerator.Cast<object>().CatchAndThrow(handler);
        }

        public static IEnumerator<T> CatchAndThrow<T>(this IEnumerator<T> enumerator, Action<Exception> handler)
        {
            return new Chain<T>(enumerator, null, exception =>
            {
                handler(exception);
                ExceptionDispatchInfo.Capture(exception).Throw();
                return null;
            });
        }

        // Runs 'action' when the coroutine is done; the value stays the same.
        public static IEnumerator OnComplete(this IEnumerator enumerator, Action action)
        {
            return new Chain<object>(enumerator, value =>
            {
                action();
                return Keep(value);
            });
        }

        public static IEnumerator OnComplete<T>(this IEnumerator<T> enumerator, Action<T> action)
        {
            return new Chain<T>(enumerator, value =>
            {
                action(Flow.As<T>(value));
                return Keep(value);
            });
        }

        public static Future<object> Start(this IEnumerator enumerator)
        {
            var future = new Future<object>();
            future.Run(enumerator);
            return future;
        }

        public static Future<T> Start<T>(this IEnumerator<T> enumerator)
        {
            var future = new Future<T>();
            future.Run(enumerator);
            return future;
        }

        // Starts one coroutine per item, all at once, and waits until all are done.
        public static IEnumerator StartAllAndAwait<T>(this IEnumerable<T> items, Func<T, IEnumerator> start)
        {
            return items.Select(item => (Future)start(item).Start()).ToList().Await();
        }

        // As above; the value is the list of their values, in the order of the items.
        public static IEnumerator<List<R>> StartAllAndAwait<T, R>(this IEnumerable<T> items, Func<T, IEnumerator<R>> start)
        {
            List<Future<R>> futures = items.Select(item => start(item).Start()).ToList();
            return futures.Await().ContinueWith(() => futures.Select(future => future.Value).ToList());
        }

        public static IEnumerator Await(this IEnumerable<Future> futures)
        {
            IEnumerator all = Empty();
            foreach (Future future in futures.ToList())
            {
                all = all.ContinueWith(future.Yield);
            }

            return all;
        }

        // The value goes on as it is (a yield instruction is not waited on again).
        private static object Keep(object value)
        {
            return new Plain(value);
        }
    }

    public static class YieldExtension
    {
        // A coroutine whose value is 'value' (it waits on it first when it is a yield instruction).
        public static IEnumerator<T> Yield<T>(this T value)
        {
            return Coroutines.Yield(value);
        }
    }
}
