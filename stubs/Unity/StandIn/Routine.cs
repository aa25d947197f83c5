// Shared by the stand-ins whose calls complete on a later frame: an IEnumerator<T> over steps; waits and nested
// routines go to the runner (Unity's or the game's coroutines, which run nested routines); its value is the last value
// of type T the steps yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    public sealed class Routine<T> : IEnumerator<T>
    {
        private readonly IEnumerator steps;
        private T result;

        public Routine(IEnumerator steps)
        {
            this.steps = steps;
        }

        public object Current
        {
            get { return steps.Current; }
        }

        T IEnumerator<T>.Current
        {
            get { return result; }
        }

        public bool MoveNext()
        {
            if (!steps.MoveNext()) return false;
            if (steps.Current is T value) result = value;
            return true;
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }

        public void Dispose()
        {
            (steps as IDisposable)?.Dispose();
        }
    }
}
