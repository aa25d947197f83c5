// Stand-in for Unity's yield instructions (YieldInstruction, WaitForSeconds, WaitForEndOfFrame,
// CustomYieldInstruction, Coroutine) and AsyncOperation with its requests; the stand-in player loop waits on them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object waitingOn;
        internal int waitFrame;
        internal float waitUntil;
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> completedHandlers;
        private bool allowActivation = true;
        internal Action finish;

        public bool isDone { get; private set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation
        {
            get { return allowActivation; }
            set { allowActivation = value; }
        }

        // Handlers added after the operation is done are called at once, as in Unity.
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) value(this);
                else completedHandlers += value;
            }
            remove { completedHandlers -= value; }
        }

        internal void Complete()
        {
            if (isDone) return;
            finish?.Invoke();
            progress = 1f;
            isDone = true;
            completedHandlers?.Invoke(this);
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object[] loaded = new Object[0];

        public Object asset
        {
            get { return loaded.Length > 0 ? loaded[0] : null; }
        }

        public Object[] allAssets
        {
            get { return loaded; }
        }
    }
}
