/*
 * A MonoBehaviour that configures one kind of doober. It holds the particle system and tweener,
 * the rules for turning an amount into a particle count, the animation timings, and the resource
 * it carries at runtime. The extension method reads these fields to work out how many particles to
 * emit.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public class DooberViewBase : MonoBehaviour
    {
        public string Name;
        public ParticleSystem ParticleSystem;
        public ParticleSystemTweener ParticleSystemTweener;

        [Header("View:")]
        [Tooltip("Max amount of resources to show the exact amount of doobers")]
        public int MaxAmount;
        [Tooltip("Maps the amount of resources to the amount of shown doobers (starting at ResourceAmount + 1)")]
        public IntToIntDict ResourceToDooberAmountMap;

        [Header("Animation:")]
        public float FlourishDuration;
        public float TweenDuration;
        public float TweenDelay;
        public DooberPathType PathType = DooberPathType.Bezier;
        public Ease Ease = Ease.InOutQuad;

        /// <summary>
        /// Set by DooberUIController when the view is spawned, before the particle count is
        /// computed.
        /// </summary>
        public DooberResource DooberResource { get; set; }

        [Serializable]
        public class IntToIntDict : SerializableDictionary<int, int>
        {
        }

        protected void OnValidate()
        {
        }
    }
}

namespace Alsanor.Adv5.Core
{
    public static class DooberViewBaseExtensions
    {
        /// <summary>
        /// The base count is the amount capped by MaxAmount and by 100. Above MaxAmount, the map
        /// takes over: entries are walked in enumeration order, and each key below the amount
        /// assigns its value, stopping at the first key that is not below it. For example, with
        /// MaxAmount 10, map {10:12, 50:20, 100:25} and amount 60, the count goes 12, then 20, then
        /// stops. Map values are not capped, and the walk relies on keys enumerating in ascending
        /// order.
        /// </summary>
        public static int GetDooberParticleAmountByResourceAmount(this DooberViewBase doober)
        {
            var particleAmount = Mathf.Min(doober.DooberResource.Amount, doober.MaxAmount);
            particleAmount = Mathf.Min(particleAmount, 100);

            if (doober.ResourceToDooberAmountMap.Dictionary != null)
            {
                if (doober.DooberResource.Amount > doober.MaxAmount)
                {
                    foreach (var kp in doober.ResourceToDooberAmountMap.Dictionary)
                    {
                        if (doober.DooberResource.Amount > kp.Key)
                        {
                            particleAmount = kp.Value;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            return particleAmount;
        }
    }
}
