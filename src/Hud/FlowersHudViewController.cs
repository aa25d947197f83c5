/*
 * Shows flower progress toward the next threshold, with a fill bar and a level number. Init caches
 * the flower total, the maximum flowers and the level unlocked at that maximum. An update tweens
 * the cached flower count to the live total, and on each step OnUpdateFlowersAndLevel finds which
 * pair of thresholds the count sits between. It then sets the "missing" text and the fill, resets
 * the bar and raises the level as thresholds are passed.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Hud
{
    public class FlowersHudViewController : HudViewController
    {
        [Inject] public IsoItemStateService IsoItemStateService { private get; set; }
        [Inject] public SceneConfigService SceneConfigService { private get; set; }
        [Inject] public FlowerStateService FlowerStateService { private get; set; }
        [Inject] public LocalisationService LocalisationService { private get; set; }

        private FlowersHudView view
        {
            get { return hudView as FlowersHudView; }
        }

        private int cachedFlowers;
        /// <summary>
        /// Largest flower total reached so far. It is the lower bound when thresholds are requested
        /// for the next update.
        /// </summary>
        private int cachedMaxFlowers;
        private int cachedLevel;

        public override void Init()
        {
            cachedFlowers = IsoItemStateService.CurrentIsoItems.GetTotalFlowers();
            cachedMaxFlowers = FlowerStateService.MaxFlowers;
            cachedLevel = SceneConfigService.GetUnlockedSceneNumber(FlowerStateService.MaxFlowers);
        }

        public override void OnRegistered(ResourceHudView hudView, HudGroupType groupType)
        {
            base.OnRegistered(hudView, groupType);

            if (!isUpdatePrevented)
            {
                Init();
            }

            // Draws the current state at once. A duration of 0 ends the tween straight at the live
            // total.
            TweenResource(0);
        }

        /// <summary>
        /// World position of the level label.
        /// </summary>
        public Vector3 LevelWorldPosition()
        {
            return view.LevelText.transform.position;
        }

        protected override void TweenResource(float duration)
        {
            if (view == null) { return; }

            view.LevelText.text = cachedLevel.ToString();

            var currentFlowers = IsoItemStateService.CurrentIsoItems.GetTotalFlowers();
            // The maximum never drops below the current total, so the threshold range only grows.
            var nextMaxFlowers = Mathf.Max(currentFlowers, FlowerStateService.MaxFlowers);
            var barAnimationThresholds = SceneConfigService.GetFlowerThresholds(cachedMaxFlowers, nextMaxFlowers);
            var barAnimationIndex = 0;

            DOTween.To(() => cachedFlowers, x => cachedFlowers = x, currentFlowers, duration)
                    .OnUpdate(() =>
                    {
                        OnUpdateFlowersAndLevel(barAnimationThresholds, ref barAnimationIndex);
                    });

            // Set as soon as the tween starts, so an update started before this one ends begins
            // its thresholds from the new maximum.
            cachedMaxFlowers = nextMaxFlowers;
        }

        /// <summary>
        /// The delta form does nothing for flowers; only the full update animates.
        /// </summary>
        protected override void TweenResource(int addValue, float duration) { }

        void OnUpdateFlowersAndLevel(List<int> barAnimationThresholds, ref int barAnimationIndex)
        {
            // Moves the index past every threshold the count has reached, emptying the bar and
            // raising the level at each one. With thresholds [10, 25, 45] and 30 flowers, the
            // index moves from 0 to 1 and stops because 30 < 45.
            while (barAnimationThresholds.Count > barAnimationIndex + 1 && cachedFlowers >= barAnimationThresholds[barAnimationIndex + 1])
            {
                barAnimationIndex++;
                view.Fill.fillAmount = 0f;

                var nextLevel = SceneConfigService.GetUnlockedSceneNumber(cachedFlowers);
                if (nextLevel > cachedLevel)
                {
                    cachedLevel = nextLevel;
                    view.LevelText.text = cachedLevel.ToString();
                }
            }

            // The list must hold at least one threshold, because index 0 is read even when no step
            // was taken.
            var currentBarAnimationResourceThreshold = barAnimationThresholds[barAnimationIndex];
            if (barAnimationThresholds.Count > barAnimationIndex + 1)
            {
                var nextBarAnimationResourceThreshold = barAnimationThresholds[barAnimationIndex + 1];
                // Continuing the example, the text reports 45 - 30 = 15 missing, and the fill is
                // (30 - 25) / (45 - 25) = 0.25.
                view.AmountText.text = LocalisationService.GetText("iso.top_ui.flowers_missing", "amount", Mathf.Abs(nextBarAnimationResourceThreshold - cachedFlowers));
                view.Fill.fillAmount = ((float)Mathf.Min(cachedFlowers, nextBarAnimationResourceThreshold) - (float)currentBarAnimationResourceThreshold)
                    / (nextBarAnimationResourceThreshold - currentBarAnimationResourceThreshold);
            }
            else
            {
                // Past the last threshold, the text shows the flowers above it and the bar stays
                // empty.
                view.AmountText.text = (cachedFlowers - currentBarAnimationResourceThreshold).ToString();
                view.Fill.fillAmount = 0f;
            }
        }
    }
}
