/*
 * Base class for landmark sequence cells. Each Update cleans up, stores the state, then sets the
 * flower text, the fill of both bars and their glows. Subclasses add their own title and cleanup
 * through InitText and CleanUp, and supply their own completion animation through
 * CompleteSequence. AnimateBarProgress tweens one bar full and then yields whether progress equals
 * BarsPerDot.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Landmark
{
    public abstract class SequenceController : CellViewController<SequenceState, SequenceView>
    {
        private const float FillTime = 0.25f;

        /// <summary>
        /// Replaced on each Update and read by subclasses.
        /// </summary>
        protected SequenceState Data;

        private Sequence barFillSequence;

        [Inject] public LocalisationService LocalisationService { protected get; set; }
        public abstract IEnumerator CompleteSequence();

        public override void Update(SequenceState data, int index)
        {
            // Stops any running fill tween before the new state is applied.
            CleanUp();
            Data = data;
            InitText();
            SetBarProgress();
            SetHighlights();
        }

        public override void Dispose()
        {
            CleanUp();
            View.DestroyOwner();
        }

        public Transform GetFocusAnchor()
        {
            // The point after the filled bars, clamped to the array, e.g. progress 1 picks point
            // 2, or the last point if fewer exist.
            var index = UnityEngine.Mathf.Clamp(Data.BarProgress + 1, 0, View.FocusPoints.Length - 1);
            return View.FocusPoints[index];
        }

        public IEnumerator<bool> AnimateBarProgress()
        {
            // Progress of 1 or less animates Bar1, and 2 or more animates Bar2.
            var bar = Data.BarProgress > 1 ? View.Bar2 : View.Bar1;
            // True only when progress equals BarsPerDot exactly.
            var sequenceCompleted = Data.BarProgress == LandmarkConstants.BarsPerDot;
            barFillSequence = DOTween.Sequence();
            barFillSequence.Append(bar.Fill.DOFillAmount(1, FillTime));
            barFillSequence.Play();
            return barFillSequence.WaitForCompletion().Yield().ContinueWith(() => sequenceCompleted);
        }

        protected virtual void InitText()
        {
            View.FlowerText.text = LocalisationService.GetText("popup.landmark.flowers", "icon_flowers",
                TextMeshProConstants.Flowers.ToFormattedString(), "amount", Data.Flowers);
        }

        protected virtual void CleanUp()
        {
            barFillSequence.SafeKill(true);
        }

        private void SetBarProgress()
        {
            // Bar1 is full from progress 1 and Bar2 from progress 2; both are empty at 0.
            View.Bar1.Fill.fillAmount = Data.BarProgress < 1 ? 0f : 1f;
            View.Bar2.Fill.fillAmount = Data.BarProgress < 2 ? 0f : 1f;
        }

        private void SetHighlights()
        {
            // When highlighted, the glow marks the next bar to fill: progress 0 lights Bar1, 1
            // lights Bar2, and 2 or more lights neither.
            View.Bar1.Glow.gameObject.SetActive(Data.Highlight != SequenceHighlightType.None &&
                                                Data.BarProgress == 0);
            View.Bar2.Glow.gameObject.SetActive(Data.Highlight != SequenceHighlightType.None &&
                                                Data.BarProgress == 1);

            // VideoAd uses the ad colour; any other highlight, None included, uses the renovate
            // colour.
            View.Bar1.Glow.color = Data.Highlight != SequenceHighlightType.VideoAd
                ? View.Bar1.GlowRenovate
                : View.Bar1.GlowVideoAd;

            View.Bar2.Glow.color = Data.Highlight != SequenceHighlightType.VideoAd
                ? View.Bar2.GlowRenovate
                : View.Bar2.GlowVideoAd;
        }
    }
}
