/*
 * Manages the category tabs. Each added tab gets its own controller, and selecting one forwards
 * the category and expands only that tab. A highlight bar slides to positions computed from tab
 * widths and spacing. Init must run before tabs are added or set, since adding passes its handlers
 * and positioning reads the highlight and animation data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Store
{
  [Serializable]
  public class StoreTabAnimationData
  {
    public float ExpandedTabWidth = 650;
    public float CollapsedTabWidth = 150;
    public float Spacing = 150;
    public Ease HighlightAnimationCurve = Ease.InOutQuart;
    public float HighlightAnimationDuration = 0.2f;
  }

  public class StoreTabsController
  {
    [Inject]
    public InjectionFactory InjectionFactory { private get; set; }

    private readonly Dictionary<StoreCategory, StoreTabViewController> controllers = 
      new Dictionary<StoreCategory, StoreTabViewController>();

    private Action<StoreCategory> selectStoreCategoryAction;
    private Dictionary<StoreCategory, float> highlightPositions;
    private RectTransform highlight;
    private StoreTabAnimationData animationData;

    public void Init(RectTransform highlight, StoreTabAnimationData animationData, 
      Action<StoreCategory> selectStoreCategoryAction)
    {
      this.highlight = highlight;
      this.animationData = animationData;
      this.selectStoreCategoryAction = selectStoreCategoryAction;
    }

    public void AddTab(StoreTabView tabView, StoreCategory storeCategory)
    {
      AddTab<StoreTabViewController>(tabView, storeCategory);
    }

    public void AddTab<T>(StoreTabView tabView, StoreCategory storeCategory) where T : StoreTabViewController
    {
      T controller = InjectionFactory.Create<T>();
      controller.Init(tabView, storeCategory, OnSelectCategory, AnimateHighlight);
      // Adding the same category twice throws from Dictionary.Add.
      controllers.Add(storeCategory, controller);
    }

    public void SetCategoryImmediate(StoreCategory storeCategory)
    {
      controllers[storeCategory].Expanded = true;
      // Only Y is kept; X jumps to the computed position without a tween.
      highlight.anchoredPosition = new Vector2(GetHighlightPosition(storeCategory), highlight.anchoredPosition.y);
    }

    private void OnSelectCategory(StoreCategory storeCategory)
    {
      // With no select action a click does nothing, not even expanding the tab.
      if (selectStoreCategoryAction != null)
      {
        selectStoreCategoryAction.Invoke(storeCategory);

        foreach (KeyValuePair<StoreCategory,StoreTabViewController> pair in controllers)
        {
          pair.Value.Expanded = storeCategory == pair.Key;
        }
      }
    }

    private void AnimateHighlight(StoreCategory storeCategory)
    {
      float xPosition = GetHighlightPosition(storeCategory);
      
      highlight.DOAnchorPosX(xPosition, animationData.HighlightAnimationDuration)
        .SetEase(animationData.HighlightAnimationCurve);
    }

    private float GetHighlightPosition(StoreCategory storeCategory)
    {
      // Positions are recomputed lazily whenever the tab count differs from the last calculation.
      if (highlightPositions == null || highlightPositions.Count != controllers.Count)
      {
        CalculateHighlightPositions();
      }

      return highlightPositions[storeCategory];
    }

    private void CalculateHighlightPositions()
    {
      highlightPositions = new Dictionary<StoreCategory, float>();
      // Row width is one expanded tab plus a collapsed tab and spacing for each other tab: with
      // the defaults and three tabs, 650 + 300 × 2 = 1250.
      float width = animationData.ExpandedTabWidth + (animationData.CollapsedTabWidth + animationData.Spacing) *
                    (controllers.Count - 1);
      int i = 0;
      foreach (StoreCategory category in controllers.Keys)
      {
        // Each centre steps by collapsed width plus spacing in key enumeration order, shifted to
        // centre on zero: with the defaults, 0 + 325 - 625 = -300, then 0, then 300.
        float position = i * (animationData.CollapsedTabWidth + animationData.Spacing)
                         + animationData.ExpandedTabWidth / 2 - width / 2;
        highlightPositions[category] = position;
        i++;
      }
    }
  }
}
