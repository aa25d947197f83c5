/*
 * Helpers over Animator for testing which state is current on a layer, waiting inside a coroutine
 * for a state to start or end, jumping to a state by its layer-qualified name, and clearing or
 * setting triggers.
 */
using System.Collections;
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public static class AnimatorExtensions
    {
        public static bool IsStateActive(this Animator animator, string stateName, int levelIndex = 0)
        {
            return animator.GetCurrentAnimatorStateInfo(levelIndex).IsName(stateName);
        }

        /// <summary>
        /// Yields null once per step while the state is current on layer 0. It ends at once if the
        /// state is not active yet, and it also stops when the animator compares equal to null,
        /// e.g. after it is destroyed.
        /// </summary>
        public static IEnumerator WaitForStateComplete(this Animator animator, string stateName)
        {
            while (animator != null && animator.IsStateActive(stateName))
            {
                yield return null;
            }
        }

        public static IEnumerator WaitForStateBecomeActive(this Animator animator, string stateName, int levelIndex = 0)
        {
            while (animator != null && !animator.IsStateActive(stateName, levelIndex))
            {
                yield return null;
            }
        }

        /// <summary>
        /// Builds the full path "LayerName.State", e.g. "Base Layer.Idle" for a layer 0 named Base
        /// Layer, and plays it on that layer.
        /// </summary>
        public static void SetAnimationState(this Animator animator, string animationState, int layer = 0)
        {
            string animationName = string.Format("{0}.{1}", animator.GetLayerName(layer), animationState);
            animator.Play(animationName, layer);
        }

        public static void SetAnimationState(this Animator animator, string animationState, float normalizedTime, int layer = 0)
        {
            string animationName = string.Format("{0}.{1}", animator.GetLayerName(layer), animationState);
            animator.Play(animationName, layer, normalizedTime);
        }
        
        public static void ResetAllTriggers(this Animator animator)
        {
            foreach (var param in animator.parameters)
            {
                if (param.type == AnimatorControllerParameterType.Trigger)
                {
                    animator.ResetTrigger(param.nameHash);
                }
            }
        }
        
        public static void SafeSetTrigger(this Animator animator, int trigger)
        {
            if (animator != null)
            {
                animator.SetTrigger(trigger);
            }
        }
    }
}
