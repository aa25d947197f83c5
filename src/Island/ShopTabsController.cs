/*
 * Manages a row of shop tabs keyed by category. AddTab creates one controller per category. Clicks
 * go to the selection callback and expand only the clicked tab. A shared highlight bar moves under
 * a tab either at once or with a tween. Init must supply the highlight and animation data before
 * any positioning call. Highlight positions are computed lazily from tab widths and cached until
 * the tab count changes.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class ShopTabsController : IDisposable
    {
        [Inject] public InjectionFactory InjectionFactory { get; set; }

        private readonly Dictionary<ShopCategory, ShopTabViewController> controllers
            = new Dictionary<ShopCategory, ShopTabViewController>();

        private Action<ShopCategory> selectCategoryAction;

        private Dictionary<ShopCategory, float> highlightPositions;
        private RectTransform highlight;

        private ShopTabAnimationData animationData;

        public void Init(RectTransform highlight, ShopTabAnimationData animationData)
        {
            this.highlight = highlight;
            this.animationData = animationData;
        }

        public void AddTab(ShopTabView tabView, ShopCategory category, int notifications)
        {
            AddTab<ShopTabViewController>(tabView, category, notifications);
        }

        public void AddTab<T>(ShopTabView tabView, ShopCategory category, int notifications) where T : ShopTabViewController
        {
            var controller = InjectionFactory.Create<T>();
            controller.Init(tabView, category, OnSelectCategory, AnimateHighlight);
            // The initial badge count is shown without animation.
            controller.DisplayNotificationBadge(notifications, false);

            // Dictionary.Add throws on a duplicate category, after the controller has already been
            // created and bound to the view.
            controllers.Add(category, controller);
        }

        public void SetSelectCategoryAction(Action<ShopCategory> selectCategoryAction)
        {
            this.selectCategoryAction = selectCategoryAction;
        }

        public void SetCategoryImmediate(ShopCategory category)
        {
            // Only the given tab is expanded here, and tabs expanded earlier stay expanded. The
            // highlight jumps without a tween.
            controllers[category].Epanded = true;

            highlight.anchoredPosition =
                new Vector2(GetHighlightPosition(category), highlight.anchoredPosition.y);
        }

        public void DisplayNotificationBadge(ShopCategory category, int number)
        {
            controllers[category].DisplayNotificationBadge(number);
        }

        private void OnSelectCategory(ShopCategory category)
        {
            // With no selection callback set, a click neither reports the category nor changes
            // which tab is expanded.
            if (selectCategoryAction != null)
            {
                selectCategoryAction.Invoke(category);

                foreach (var controller in controllers)
                {
                    controller.Value.Epanded = category == controller.Key;
                }
            }
        }

        private void AnimateHighlight(ShopCategory category)
        {
            var target = GetHighlightPosition(category);

            highlight.DOAnchorPosX(target, animationData.HighlightAnimationDuration)
                .SetEase(animationData.HighlightAnimationCurve);
        }

        private float GetHighlightPosition(ShopCategory category)
        {
            // Adding a tab changes Count and forces a rebuild, so the positions stay centred on
            // the current row.
            if (highlightPositions == null || highlightPositions.Count != controllers.Count)
            {
                CalculateHighlightPositions();
            }

            return highlightPositions[category];
        }

        private void CalculateHighlightPositions()
        {
            highlightPositions = new Dictionary<ShopCategory, float>();

            // Example with ExpandedTabWidth 200, CollapsedTabWidth 100, Spacing 10 and three tabs:
            // maxValue = 200 + 110 * 2 = 420. The loop then gives positions -110, 0 and 110, which
            // are the centres of an expanded slot at each index in a row centred on zero. The
            // index follows the enumeration order of controllers.Keys.
            var maxValue = animationData.ExpandedTabWidth
                           + (animationData.CollapsedTabWidth + animationData.Spacing) * (controllers.Count - 1);

            var index = 0;
            foreach (var category in controllers.Keys)
            {
                var value = index * (animationData.CollapsedTabWidth + animationData.Spacing)
                            + animationData.ExpandedTabWidth / 2f
                            - maxValue / 2f;

                highlightPositions[category] = value;
                index++;
            }
        }

        public void Dispose()
        {
            foreach (var controller in controllers.Values)
            {
                controller.SafeDispose();
            }
        }
    }
}
