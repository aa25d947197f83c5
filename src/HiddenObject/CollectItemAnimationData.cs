/*
 * Serialized tuning for the collect animation: flight eases and duration, shrink duration, the
 * size cap that scales items down, and a material.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Alsanor.Adv5.HiddenObject
{
    [Serializable]
    public class CollectItemAnimationData
    {
        public Ease MoveXEaseType = Ease.InCubic;
        public Ease MoveYEaseType = Ease.InCubic;
        public Ease MoveScaleEaseType = Ease.InQuint;

        public float MoveDuration = 0.4f;
        public float OutScaleDuration = 0.2f;
        public float OutOutlineAlphaDuration = 0.2f;

        /// <summary>
        /// Compared with the sprite's largest bounds extent to scale oversized items down during
        /// the flight.
        /// </summary>
        public int MaxHiddenObjectSize = 200;

        public Material CollectedMaterial;
    }
}
