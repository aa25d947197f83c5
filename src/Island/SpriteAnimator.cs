/*
 * Plays a frame animation on a SpriteRenderer by cycling through a precomputed list of sprite
 * indices in a coroutine at the configured frame rate. Play stores the sprites, builds the index
 * list for the animation type and starts the loop. OnEnable starts it again when the object is
 * re-enabled, because Unity stops coroutines on deactivation. Playback only starts while the
 * object is active in the hierarchy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class SpriteAnimator : MonoBehaviour
    {
        public SpriteRenderer SpriteRenderer;
        [SerializeField] private int Fps = 12;
        
        private IsoItemAnimationType animationType;
        private int index;
        private int[] indices;
        private Sprite[] sprites;
        private YieldInstruction waitForSeconds;

        public void Play(Sprite[] sprites, IsoItemConfig.AnimationConfig config)
        {
            // An empty sprite array is ignored, and any animation already playing keeps running.
            if (sprites.Length == 0)
            {
                return;
            }
            StopAllCoroutines();
            this.sprites = sprites;
            this.animationType = config.Type;
            Fps = config.Fps;
            index = 0;
            
            SpriteRenderer.enabled = true;
            this.InitSequence();
            // OnEnable is called directly to restart the coroutine with the new frame rate. While
            // the object is inactive it does nothing, and playback starts once Unity enables the
            // object.
            OnEnable();
        }

        private void OnEnable()
        {
            if (sprites != null && sprites.Length > 0 && gameObject.activeInHierarchy)
            {
                waitForSeconds = new WaitForSeconds(1f / Fps);
                StopAllCoroutines();
                StartCoroutine(UpdateRoutine());
            }
        }

        private IEnumerator UpdateRoutine()
        {
            while (true)
            {
                int frame = indices[index];
                SpriteRenderer.sprite = sprites[frame];
                yield return waitForSeconds;
                // The index wraps to 0 after the last entry, so the sequence repeats without end.
                if (++index >= indices.Length)
                {
                    index = 0;
                }
            }
        }

        private void InitSequence()
        {
            if (animationType == IsoItemAnimationType.Yoyo)
            {
                // With 3 sprites, Yoyo gives 0,1,2,2,1,0, so each end frame is shown twice in a
                // row.
                indices = YoyoSequence();
            }
            else if (animationType == IsoItemAnimationType.Reverse)
            {
                // With 3 sprites, Reverse gives 0,1,2,1, so the end frames are not repeated. With
                // 1 or 2 sprites, the backward half is empty.
                indices = ReverseSequence();
            }
            else
            {
                // Any other type plays the frames forward from 0 to n-1.
                indices = LoopSequence();
            }
        }
        
        private int[] YoyoSequence()
        {
            var numbers = new List<int>();
            for (var i = 0; i < sprites.Length; i++)
            {
                numbers.Add(i);
            }
            for (var i = sprites.Length - 1; i >= 0; i--)
            {
                numbers.Add(i);
            }

            return numbers.ToArray();
        }
        
        private int[] ReverseSequence()
        {
            var numbers = new List<int>();
            for (var i = 0; i < sprites.Length; i++)
            {
                numbers.Add(i);
            }
            for (var i = sprites.Length - 2; i > 0; i--)
            {
                numbers.Add(i);
            }

            return numbers.ToArray();
        }
        
        private int[] LoopSequence()
        {
            var numbers = new List<int>();
            for (var i = 0; i < sprites.Length; i++)
            {
                numbers.Add(i);
            }

            return numbers.ToArray();
        }
    }
}
