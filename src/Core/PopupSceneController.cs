/*
 * Base behavior for popup scenes: opening plays a sound, activates the root and scales the popup
 * panel up from a pivot at the element that triggered it; closing scales and fades it down, then
 * deactivates the scene and removes it from PopupLoader's list. Back-button and close-button input
 * both end in the subclass's OnCloseAction, gated by two flags that AddListeners sets,
 * RemoveListeners partly clears and SetCanClosePopup sets together. Subclasses call Display to
 * open and a Hide overload to close, and may replace FadeIn and FadeOut.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Alsanor.Adv5.Services;
using Alsanor.Services.Extensions;

namespace Alsanor.Adv5.Core
{
  public abstract class PopupSceneController<TSceneController, TSceneRoot> : SceneController<TSceneController, TSceneRoot>, IBackButtonHandler
    where TSceneController : PopupSceneController<TSceneController, TSceneRoot>
    where TSceneRoot : PopupSceneRoot<TSceneRoot, TSceneController>
  {
    // The open animation of popups usually needs more time for nice easings. But closing a popup shouldn't last too long
    protected const float FadeInAnimationDuration = 0.4f;
    protected const float  FadeOutAnimationDuration = 0.3f;

    /// <summary>
    /// Gates OnBackButton; cleared by RemoveListeners, which runs at the start of every Hide(bool,
    /// Action).
    /// </summary>
    protected bool isBackButtonActive;
    /// <summary>
    /// Gates the close button; RemoveListeners leaves it set, so only SetCanClosePopup clears it.
    /// </summary>
    bool isCloseButtonActive;
    
    protected abstract void OnCloseAction();

    public void OnBackButton()
    {
      if (isBackButtonActive)
      {
        OnCloseAction();
      }
    }

    protected virtual IEnumerator Display(RectTransform origin = null)
    {
      AudioService.PlaySFX(AudioId.iso_ui_popup_open);
      SceneRoot.gameObject.SetActive(true);
      return FadeIn(origin);
    }

    /// <summary>
    /// Starts the hide coroutine without awaiting it.
    /// </summary>
    protected virtual void Hide()
    {
      Hide(false).StartAndCatch();
    }

    protected virtual IEnumerator HideAndAwait()
    {
      return Hide(false);
    }

    protected virtual IEnumerator Hide(bool resetPivot, Action onHidden = null)
    {
      AudioService.PlaySFX(AudioId.iso_ui_popup_close);
      // Listeners go before the animation so back presses during the fade cannot call
      // OnCloseAction again.
      RemoveListeners();
      return FadeOut(resetPivot, () =>
      {
        // Deactivation and removal from PopupLoader happen only after the fade completes.
        DeactivateScene();
        onHidden.SafeInvoke();
      });
    }

    protected virtual void DeactivateScene()
    {
      SceneRoot.gameObject.SetActive(false);
      PopupLoader.Hide<TSceneController, TSceneRoot>();
    }

    protected virtual void AddListeners()
    {
      AddListeners(null);
    }

    /// <summary>
    /// The listener is added on every call, so calling this twice with one button makes a click
    /// call OnCloseButton twice.
    /// </summary>
    protected virtual void AddListeners(Button closeButton)
    {
      isBackButtonActive = true;
      isCloseButtonActive = true;

      if (closeButton.IsNotNull())
      {
        closeButton.onClick.AddListener(OnCloseButton);
      }
    }

    protected override void RemoveListeners()
    {
      isBackButtonActive = false;
      base.RemoveListeners();
    }

    protected virtual IEnumerator FadeIn(RectTransform origin)
    {
      if (origin != null)
      {
        // if we animate the container, we have to set the pivot of the animated object. otherwise the animation will overwrite the set pivot
        SetPopupPivotToUiElementPosition(origin);
      }
      else
      {
        SetPivotToCenter();
      }
      
      // Panel starts at zero scale and the canvas fully transparent; OutBack briefly overshoots
      // scale 1 before settling.
      SceneRoot.PopupPanel.localScale = new Vector3(0, 0, 1);
      SceneRoot.RootCanvasGroup.alpha = 0.0f;

      var animation = DOTween.Sequence()
        .Append(SceneRoot.PopupPanel.DOScale(1, FadeInAnimationDuration).SetEase(Ease.OutBack))
        .Join(SceneRoot.RootCanvasGroup.DOFade(1, FadeInAnimationDuration));
      animation.Play();

      return animation.Await();
    }

    protected virtual IEnumerator FadeOut(bool resetPivot, Action onComplete)
    {
      if (resetPivot)
      {
        SetPivotToCenter();
      }
      
      var animation = DOTween.Sequence()
        .Append(SceneRoot.PopupPanel.DOScale(0.0f, FadeOutAnimationDuration).SetEase(Ease.Linear))
        .Join(SceneRoot.RootCanvasGroup.DOFade(0.0f, FadeOutAnimationDuration).SetEase(Ease.InQuart))
        .OnComplete(() =>
        {
          // Restores full scale after the fade so the panel is not left at zero for the next
          // Display.
          SceneRoot.PopupPanel.localScale = Vector3.one;
          onComplete.SafeInvoke();
        });
      animation.Play();
      yield return animation.WaitForCompletion();
    }
    
    protected void SetCanClosePopup(bool canClose)
    {
      isBackButtonActive = canClose;
      isCloseButtonActive = canClose;
    }

    void OnCloseButton()
    {
      if(isCloseButtonActive)
      {
        OnCloseAction();
      }
    }

    void SetPopupPivotToUiElementPosition(RectTransform uiElement)
    {
      SceneRoot.PopupPanel.SetPivot(Vector2.zero);
      // With the pivot at zero, the element's local position is measured from the panel's
      // bottom-left corner; a point at (100,50) on a 400×200 panel gives pivot (0.25,0.25).
      var localPosition = (Vector2) SceneRoot.PopupPanel.InverseTransformPoint(uiElement.position);
      var pivotOffset = new Vector2(
        localPosition.x / SceneRoot.PopupPanel.rect.size.x,
        localPosition.y / SceneRoot.PopupPanel.rect.size.y);
      SceneRoot.PopupPanel.SetPivot(pivotOffset);
    }
    
    void SetPivotToCenter()
    {
      SceneRoot.PopupPanel.SetPivot(new Vector2(0.5f,0.5f));
    }
  }
}
