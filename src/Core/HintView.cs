/*
 * Holds inspector-set references and tuning for a hint marker: its renderers and animator, an
 * initial pool size, separate X and Y easing for moves, and move and punch durations.
 */
using DG.Tweening;
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public class HintView : MonoBehaviour
    {
        public SpriteRenderer MainRenderer;
        public TrailRenderer TrailRenderer;
        public Animator Animator;
        public int InitialPoolSize;

        public Ease MoveXEaseType = Ease.InOutCirc;
        public Ease MoveYEaseType = Ease.Linear;
        public float MoveDuration = 0.25f;

        public float InItemPunchDuration;
    }
}
