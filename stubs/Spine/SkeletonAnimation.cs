// Stand-in for Spine's Unity component (Spine.Unity.SkeletonAnimation): keeps its skeleton, animation name and loop
// flag, and updates its animation state each frame; nothing is drawn.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public bool loop;

        // The animation names that the skeleton data asset of the prefab holds.
        public string[] animations = new string[0];
        private Skeleton built;

        public Skeleton skeleton
        {
            get { return built ??= new Skeleton(animations); }
        }

        public Skeleton Skeleton
        {
            get { return skeleton; }
        }

        public AnimationState AnimationState { get; } = new AnimationState();

        // Setting the name starts that animation on track 0 with the loop flag.
        public string AnimationName
        {
            get { return AnimationState.CurrentName(0); }
            set { AnimationState.SetAnimation(0, value, loop); }
        }

        private void Update()
        {
            AnimationState.Update();
        }
    }
}
