/*
 * Holds Inspector-assigned references for an iso item's construction animation: animator, event
 * dispatcher, front, back and layer sprites, and confetti. It has no logic of its own.
 */
using UnityEngine;
using Alsanor.Adv5.Core;

public class IsoItemConstructionView : MonoBehaviour {
    public Animator Animator;
    public AnimationEventDispatcher AnimationEventDispatcher;
    public SpriteRenderer FrontSprite;
    public SpriteRenderer BackSprite;
    public ParticleSystem ConstructionConfetti;

    [Header("animation layers")]
    public SpriteRenderer GlowSprite;
    public SpriteRenderer BowSprite;
    public SpriteRenderer BowSeqSprite;
}
