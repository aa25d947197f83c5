using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    [RequireComponent(typeof(Animator))]
    public class AnimationEventDispatcher : MonoBehaviour, IDisposable
    {
        [ReadOnly][SerializeField] private int lastTriggeredIndex;

        public event Action OnAction;
        public event Action<int> OnIndexedAction;

        public void DispatchEvent()
        {
            if (OnAction != null)
                OnAction();
        }

        public void DispatchIndexedEvent(int index)
        {
            lastTriggeredIndex = index;
            if (OnIndexedAction != null)
                OnIndexedAction(index);
        }

        public void Dispose()
        {
            OnAction = null;
            OnIndexedAction = null;
        }
    }

    public class WaitForAnimationState<T> : IDisposable where T : struct, IConvertible
    {
        private readonly AnimationEventDispatcher eventDispatcher;

        private T currentAnimationState;
        private T defaultAnimationState;
        private readonly List<T> animationStateHistory = new List<T>(20);

        public WaitForAnimationState(AnimationEventDispatcher eventDispatcher, T defaultState)
        {
            this.eventDispatcher = eventDispatcher;
            defaultAnimationState = defaultState;
            currentAnimationState = defaultState;
            this.eventDispatcher.OnIndexedAction += OnIndexedAction;
        }

        public void Dispose()
        {
            eventDispatcher.OnIndexedAction -= OnIndexedAction;
            animationStateHistory.Clear();
        }

        public IEnumerator Await(T expected)
        {
            while (!HasState(expected) && !animationStateHistory.Contains(expected))
            {
                yield return null;
            }
        }

        public bool HasState(T expected)
        {
            return currentAnimationState.Equals(expected);
        }

        public void Reset()
        {
            currentAnimationState = defaultAnimationState;
            animationStateHistory.Clear();
        }

        private void OnIndexedAction(int index)
        {
            currentAnimationState = (T) (object) index;
            if (!animationStateHistory.Contains(currentAnimationState))
                animationStateHistory.Add(currentAnimationState);
        }
    }
}
