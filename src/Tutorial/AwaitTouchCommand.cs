/*
 * Waits for the player to tap a given UI element or screen rectangle. It loads the touch-overlay
 * scene and asks its controller to spawn a button over the target and wait for a press. After the
 * press it fires a Pressed animation trigger if an animator was supplied. The constructors choose
 * between a target transform, with or without an animator, a Button, and a plain Rect. The
 * injected scene loader must be set before Execute runs.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Tutorial
{
    public class AwaitTouchCommand : ICommandAsync
    {
        public static readonly int PressedAnimationTrigger = Animator.StringToHash("Pressed");
        
        private readonly RectTransform target;
        private readonly Animator animator;
        private readonly Rect rect;
        
        [Inject] public SceneLoader SceneLoader { private get; set; }

        public AwaitTouchCommand(RectTransform target)
        {
            this.target = target;
        }

        public AwaitTouchCommand(RectTransform target, Animator animator)
        {
            this.target = target;
            this.animator = animator;
        }
        
        public AwaitTouchCommand(Button button)
        {
            target = button.GetComponent<RectTransform>();
            animator = button.animator;
        }

        public AwaitTouchCommand(Rect rect)
        {
            this.rect = rect;
        }
        
        public IEnumerator Execute()
        {
            //Load touch scene here - then subscribe to events
            if (target != null)
            {
                // A non-null target takes precedence. When target is null the rect field is used,
                // which is an all-default Rect if a transform constructor was given null.
                return SceneLoader.Load<FunnelTouchOverlayController>(typeof(FunnelTouchOverlayRoot))
                    .ContinueWith((FunnelTouchOverlayController controller) =>
                    {
                        return controller.InitAndAwaitTouch(target);
                    }).ContinueWith(() => { HandleButtonPress(); });
            }

            return SceneLoader.Load<FunnelTouchOverlayController>(typeof(FunnelTouchOverlayRoot))
                .ContinueWith((FunnelTouchOverlayController controller) =>
                {
                    return controller.InitAndAwaitTouch(rect);
                }).ContinueWith(() => { HandleButtonPress(); });
        }

        private void HandleButtonPress()
        {
            // The target-only and Rect constructors leave animator null, and a Button may have
            // none, so the trigger is skipped then.
            if (animator != null)
            {
                animator.SetTrigger(PressedAnimationTrigger);
            }
        }
    }
}
