/*
 * Base class for HUD resource slots. It stores the registered view and group, gates animated
 * updates, and provides icon flashing and icon screen position. Subclasses supply Init and two
 * TweenResource forms. UpdateResource calls the duration form only while updates are not held
 * back, and the ForceUpdateResource methods skip that check. PreventUpdate also makes subclasses
 * skip Init at registration, so their cached values stay as they were until the hold is lifted and
 * an update runs.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Tweener = DG.Tweening.Tweener;

namespace Alsanor.Adv5.Hud
{
    public abstract class HudViewController : IDisposable, IHudViewController
    {
        [Inject] public UICameraService UICameraService { private get; set; }

        protected ResourceHudView hudView;
        /// <summary>
        /// Set by PreventUpdate and cleared by ContinueUpdate. Subclasses check it before
        /// re-reading their service values in OnRegistered.
        /// </summary>
        protected bool isUpdatePrevented = false;

        protected HudGroupType hudGroupType;
        
        private const string ResourceFlashOnAnimTrigger = "flash_on";
        private const string ResourceFlashOffAnimTrigger = "flash_off";

        private Tweener punchScaleIconTween;
        private readonly Vector3 punchIconScale = new Vector3(1.2f, 1.2f, 1);
        /// <summary>
        /// Each yoyo leg lasts 0.05 seconds, so 100 loops run for 5 seconds. With an even count,
        /// the icon ends at its start scale.
        /// </summary>
        private float punchIconLoopDuration = 0.05f;

        public abstract void Init();
        protected abstract void TweenResource(float duration);
        protected abstract void TweenResource(int addValue, float duration);

        public virtual void OnRegistered(ResourceHudView hudView, HudGroupType groupType)
        {
            // Called first by every subclass override, which then read the view through this
            // field.
            this.hudView = hudView;
            hudGroupType = groupType;
        }

        public virtual void Dispose()
        {
            punchScaleIconTween = null;
        }

        /// <summary>
        /// Play animations of ICoC (CurrencyOrCounter)
        /// </summary>
        public void UpdateResource(bool isAnimated = true)
        {
            if (isUpdatePrevented) { return; }

            // Animated updates take 1 second; otherwise duration 0 sets the value at once.
            float duration = !isAnimated ? 0 : 1f;
            TweenResource(duration);
        }

        /// <summary>
        /// Play animations of ICoC (CurrencyOrCounter) force, to jump control.
        /// Ignore PreventUpdate.
        /// Only use if you know what you do!
        /// </summary>
        public void ForceUpdateResource(bool isAnimated = true)
        {
            float duration = !isAnimated ? 0 : 1f;
            TweenResource(duration);
        }

        /// <summary>
        /// Play animations of ICoC (CurrencyOrCounter) with animate add value text
        /// </summary>
        public void ForceUpdateResource(int addValue)
        {
            // Always animates over 1 second and ignores the update hold.
            TweenResource(addValue, 1f);
        }

        /// <summary>
        /// Stop "Init" and "UpdateResource"
        /// </summary>
        public void PreventUpdate()
        {
            isUpdatePrevented = true;
        }

        /// <summary>
        /// Continue "Init" and "UpdateResource"
        /// </summary>
        public void ContinueUpdate()
        {
            isUpdatePrevented = false;
        }

        public void FlashIcon(bool flashingActive)
        {
            if (hudView.IconAnimator != null && hudView.IconAnimator.isActiveAndEnabled)
            {
                hudView.IconAnimator.ResetAllTriggers();
                // Clears pending triggers first so an older flash trigger cannot fire after the
                // new one.
                hudView.IconAnimator.SetTrigger(!flashingActive ? ResourceFlashOffAnimTrigger : ResourceFlashOnAnimTrigger);
            }

            if (flashingActive)
            {
                // Builds the scale loop only when none exists or the old one has been killed. A
                // playing loop restarts from the beginning, and a paused one, for example after
                // Rewind, resumes.
                if (punchScaleIconTween == null || !punchScaleIconTween.IsActive())
                {
                    punchScaleIconTween = hudView.Icon.transform.DOScale(punchIconScale, punchIconLoopDuration)
                        .SetLoops(100, LoopType.Yoyo);
                }
                else if (punchScaleIconTween.IsPlaying())
                {
                    punchScaleIconTween.Restart();
                }
                else
                {
                    punchScaleIconTween.Play();
                }
            }
            else
            {
                // Rewind returns the icon to its start scale and pauses the loop so it can be
                // played again.
                punchScaleIconTween.Rewind();
            }
        }

        public Vector2 IconScreenPosition()
        {
            // Passing true also collects Canvases on inactive parents.
            Canvas[] canvases = hudView.Icon.GetComponentsInParent<Canvas>(true);
            // Without any parent Canvas, falls back to the top centre of the UI camera. For
            // example, a 1080-pixel-wide camera gives x = 540 and y = its full pixel height.
            // Otherwise the nearest Canvas's camera projects the icon position.
            return !canvases.Any()
                ? new Vector2(UICameraService.UICamera.pixelWidth / 2,
                    UICameraService.UICamera.pixelHeight)
                : RectTransformUtility.WorldToScreenPoint(canvases.First().worldCamera,
                    hudView.Icon.transform.position);
        }
    }
}
