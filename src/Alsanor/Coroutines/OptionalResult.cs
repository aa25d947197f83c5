// The game's coroutine framework (Alsanor.Coroutines): OptionalResult<T>, a value that may be missing
// (OptionalResult.None converts to every OptionalResult<T>; a T converts to Some).
using System;

namespace Alsanor.Coroutines
{
    public static class OptionalResult
    {
        public struct Nothing
        {
        }

        public static readonly Nothing None = new Nothing();

        public static OptionalResult<T> Some<T>(T value)
        {
            return new OptionalResult<T>(value);
        }

        // Some for a value, None for null.
        public static OptionalResult<T> Create<T>(T value)
        {
            return value == null ? OptionalResult<T>.None : new OptionalResult<T>(value);
        }
    }

    public struct OptionalResult<T>
    {
        public static readonly OptionalResult<T> None = new OptionalResult<T>();

        private readonly T value;

        public static OptionalResult<T> Some(T value)
        {
            return new OptionalResult<T>(value);
        }

        public OptionalResult(T value)
        {
            this.value = value;
            HasValue = true;
        }

        public bool HasValue { get; }

        public bool HasNothing
        {
            get { return !HasValue; }
        }

        public T Value
        {
            get
            {
                if (!HasValue)
                {
                    throw new InvalidOperationException("OptionalResult<" + typeof(T).Name + "> has no value");
                }

                return value;
            }
        }

        public T ValueOrDefault
        {
            get { return value; }
        }

        public static implicit operator OptionalResult<T>(OptionalResult.Nothing none)
        {
            return None;
        }

        public static implicit operator OptionalResult<T>(T value)
        {
            return new OptionalResult<T>(value);
        }
    }
}
