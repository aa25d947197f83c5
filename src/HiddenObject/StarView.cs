/*
 * Scene references for one star bar: the animator and event dispatcher, the star and tooltip
 * anchor, the base, glow and boost fills, and the divider with its scale curve.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.HiddenObject {
    public class StarView : MonoBehaviour {
        public Animator Animator;
        public AnimationEventDispatcher AnimationEventDispatcher;
        public RectTransform StarTransform;
        public RectTransform TooltipAnchor;
        public Image FillGlow;
        public Image Fill;
        public Image BoostFill;
        public AnimationCurve DividerCurve;
        public Image Divider;

        /// <summary>
        /// Computed at runtime from the fill's corners, so it is neither serialized nor shown in
        /// the inspector.
        /// </summary>
        [NonSerialized] [HideInInspector] public Vector2 FillMinMaxPosition;
    }
}
