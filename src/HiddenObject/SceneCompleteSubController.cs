/*
 * Gives each banner a default flow. Init stores the panel and hides it. PlayAnimation shows the
 * panel and waits until the dispatcher's action event or a Click sets animationFinished, then
 * disposes the dispatcher, clears the flag and hides the panel. Subclasses may replace
 * PlayAnimation, Click and HidePanel.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using UnityEngine;

namespace Alsanor.Adv5.HiddenObject
{
    public abstract class SceneCompleteSubController
    {
        private GameObject view;
        private AnimationEventDispatcher animationEventDispatcher;
        private bool animationFinished;

        [Inject] public LocalisationService LocalisationService { get; set; }

        public void Init(GameObject view, AnimationEventDispatcher animationEventDispatcher)
        {
            this.view = view;
            this.animationEventDispatcher = animationEventDispatcher;
            this.view.SetActive(false);
        }

        public virtual IEnumerator PlayAnimation(int sceneNumber, string clueName)
        {
            view.SetActive(true);
            RegisterAnimationEvents();
            return WaitForAnimationComplete().OnComplete(() => DisposeAnimationEvents()).OnComplete(() => HidePanel());
        }

        public virtual void Click()
        {
            // A click ends the wait the same way the animation event does, which lets the player
            // skip the banner.
            OnAnimationFinished();
        }

        private void RegisterAnimationEvents()
        {
            animationEventDispatcher.OnAction += OnAnimationFinished;
        }

        private IEnumerator WaitForAnimationComplete()
        {
            while (!animationFinished)
                yield return null;
        }
        
        private void DisposeAnimationEvents()
        {
            // Clearing the flag lets the next PlayAnimation wait again instead of finishing at
            // once.
            animationFinished = false;
            animationEventDispatcher.Dispose();
        }

        protected virtual void HidePanel()
        {
            view.SetActive(false);
        }

        private void OnAnimationFinished()
        {
            animationFinished = true;
        }
    }
}
