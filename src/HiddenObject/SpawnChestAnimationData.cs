/*
 * Serializable tuning values for the chest spawn animation, with durations in seconds, editable in
 * the Unity inspector on the object that holds it.
 */
using System;
using DG.Tweening;

namespace Alsanor.Adv5.HiddenObject
{
    [Serializable]
    public class SpawnChestAnimationData
    {
        public Ease MoveXEaseType = Ease.InCubic;
        public Ease MoveYEaseType = Ease.InCubic;

        public float StartDelay = .2f;
        public float InPunchScale = 1.2f;
        public float InPunchScaleDuration = .2f;
        public float MoveDuration = .7f;
        public float OutScaleDuration = .2f;
        public float DrawerIdleDuration = .2f;
    }
}
