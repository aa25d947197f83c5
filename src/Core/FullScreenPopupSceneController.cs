/*
 * Reveals and hides a full-screen popup through a radial mask shader instead of the base scale
 * animation. Init measures the mask's aspect ratio and gives the mask its own material copy.
 * FadeIn grows the mask scale from 0 to 2 while sliding the mask's center from the trigger point
 * toward the middle of the rect. FadeOut reads the current _AlphaUV vector back, shrinks the scale
 * to 0 and, unless resetPivot is set, slides the center back to the trigger. SetScale, SetPosition
 * and GetViewPortPosition convert between _AlphaUV (x,y offset, z,w scale) and viewport
 * coordinates using the shared aspect field, so Init must run before either fade.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Core
{
  public abstract class FullScreenPopupSceneController<TSceneController, TSceneRoot> : PopupSceneController<TSceneController, TSceneRoot>
    where TSceneController : FullScreenPopupSceneController<TSceneController, TSceneRoot>
    where TSceneRoot : FullScreenPopupSceneRoot<TSceneRoot, TSceneController>
  {
    /// <summary>
    /// Mask scale reached at the end of FadeIn; FadeOut starts from whatever scale is stored in the
    /// material.
    /// </summary>
    static readonly float endScale = 2f;
    static readonly Vector2 center = Vector2.one * 0.5f;
    /// <summary>
    /// Mask width over height, corrected by the sprite's UV proportions; set by CalculateMaskAspect
    /// and multiplied into the vertical scale so the mask keeps its shape on a non-square rect.
    /// </summary>
    float aspect;
    protected float DefaultFadeValue;
    /// <summary>
    /// World position of the element that opened the popup; Vector3.zero means none was given, and
    /// GetAnchorViewPosition then falls back to the rect center.
    /// </summary>
    Vector3 triggerWorldPosition;

    public virtual bool RebuildLayoutOnInit
    {
      get { return false; }
    }

    public override IEnumerator Init()
    {
      // When the layout must be rebuilt, the root is briefly activated so rect sizes are final
      // before the aspect is measured, then deactivated again.
      if (RebuildLayoutOnInit && SceneRoot.Canvas != null)
      {
        SceneRoot.gameObject.SetActive(true);
        LayoutRebuilder.ForceRebuildLayoutImmediate(SceneRoot.Canvas.GetComponent<RectTransform>());
        CalculateMaskAspect();
        SceneRoot.gameObject.SetActive(false);
      }
      else
      {
        CalculateMaskAspect();
      }

      // Copies the material so writes to _AlphaUV affect only this popup's mask, not other users
      // of the shared material.
      SceneRoot.RadialMask.material = new Material(SceneRoot.RadialMask.material);
      // set default value so no resonable scale will apply
      SceneRoot.RadialMask.material.SetVector("_AlphaUV", new Vector4(0, 0, 0, 0));

      return base.Init();
    }

    Vector2 GetAnchorViewPosition()
    {
      // Example: on a 200×100 rect with pivot (0.5,0.5), a trigger at local (50,-25) gives
      // (50/200+0.5, -25/100+0.5) = (0.75, 0.25).
      Vector2 origin = triggerWorldPosition == Vector3.zero
        ? SceneRoot.RadialMask.rectTransform.rect.center
        : (Vector2) SceneRoot.RadialMask.rectTransform.InverseTransformPoint(triggerWorldPosition);

      // Converts the local point, measured from the pivot, into 0..1 viewport coordinates of the
      // mask rect.
      return new Vector2(
        origin.x / SceneRoot.RadialMask.rectTransform.rect.width + SceneRoot.RadialMask.rectTransform.pivot.x,
        origin.y / SceneRoot.RadialMask.rectTransform.rect.height + SceneRoot.RadialMask.rectTransform.pivot.y
      );
    }

    /// <summary>
    /// The position is stored only when an origin is given, so a later call without one reuses the
    /// previous trigger position.
    /// </summary>
    protected override IEnumerator FadeIn(RectTransform origin)
    {
      if (origin != null)
      {
        triggerWorldPosition = origin.position;
      }

      return FadeIn();
    }

    IEnumerator FadeIn()
    {
      var anchorViewPortPosition = GetAnchorViewPosition();
      var uv = new Vector4(0, 0, 0, 0);
      SceneRoot.RadialMask.material.SetVector("_AlphaUV", uv);
      SceneRoot.RootCanvasGroup.alpha = DefaultFadeValue;

      float x = anchorViewPortPosition.x;
      float y = anchorViewPortPosition.y;
      var scale = 0f;
      // The scale tween drives the shader; x and y are tweened separately in the same sequence,
      // and this OnUpdate recomputes _AlphaUV from all three each frame.
      var tween = DOTween.To(() => scale, value => scale = value, endScale, FadeInAnimationDuration)
        .SetEase(Ease.OutCubic);

      tween.OnUpdate(() =>
      {
        SetScale(ref uv, scale);
        SetPosition(ref uv, x, y, scale);
        SceneRoot.RadialMask.material.SetVector("_AlphaUV", uv);
      });

      var animation = DOTween.Sequence();
      animation.Append(tween);
      // x keeps the default ease while y uses InCubic, so the mask center reaches the middle along
      // a curve rather than a straight line.
      animation.Join(DOTween.To(() => x, value => x = value, center.x, FadeInAnimationDuration));
      animation.Join(DOTween.To(() => y, value => y = value, center.y, FadeInAnimationDuration).SetEase(Ease.InCubic));
      animation.Join(SceneRoot.RootCanvasGroup.DOFade(1, FadeInAnimationDuration).SetEase(Ease.InCubic));
      animation.Play();
      yield return animation.WaitForCompletion();
    }

    protected override IEnumerator FadeOut(bool resetPivot, Action onComplete)
    {
      // Starts from the mask state FadeIn left behind, so a partly finished opening shrinks from
      // its current scale and position.
      var uv = SceneRoot.RadialMask.material.GetVector("_AlphaUV");
      var viewportPosition = GetViewPortPosition(uv);
      float x = viewportPosition.x;
      float y = viewportPosition.y;
      float scale = uv.z;
      var tween = DOTween.To(() => scale, value => scale = value, 0.0f, FadeOutAnimationDuration)
        .SetEase(Ease.Linear);

      tween.OnUpdate(() =>
      {
        SetScale(ref uv, scale);
        SetPosition(ref uv, x, y, scale);
        SceneRoot.RadialMask.material.SetVector("_AlphaUV", uv);
      });

      var animation = DOTween.Sequence();
      animation.Append(tween);

      var anchorViewPortPosition = GetAnchorViewPosition();
      // With resetPivot the mask shrinks in place; otherwise its center also slides back to the
      // trigger anchor.
      if (!resetPivot)
      {
        animation.Join(DOTween.To(() => x, value => x = value, anchorViewPortPosition.x, FadeOutAnimationDuration));
        animation.Join(DOTween.To(() => y, value => y = value, anchorViewPortPosition.y, FadeOutAnimationDuration).SetEase(Ease.OutExpo));
      }

      // The canvas returns to DefaultFadeValue in 0.15 seconds, well before the scale tween that
      // sets the sequence length ends.
      animation.Join(SceneRoot.RootCanvasGroup.DOFade(DefaultFadeValue, 0.15f).SetEase(Ease.OutQuad));
      animation.OnComplete(() =>
      {
        SceneRoot.PopupPanel.localScale = Vector3.one;
        onComplete.SafeInvoke();
      });
      animation.Play();
      return animation.Await();
    }

    void CalculateMaskAspect()
    {
      var maskRect = SceneRoot.RadialMask.rectTransform.rect;
      var uvRect = SceneRoot.RadialMask.sprite.textureRect;
      var textureWidth = (float) SceneRoot.RadialMask.sprite.texture.width;
      var textureHeight = (float) SceneRoot.RadialMask.sprite.texture.height;

      float uvWidthPercentage = uvRect.width / textureWidth;
      float uvHeightPercentage = uvRect.height / textureHeight;

      // Example: a 1920×1080 mask whose sprite covers the full texture gives aspect 1.78; if the
      // sprite used half the texture width, aspect doubles to 3.56.
      aspect = (maskRect.width / maskRect.height) * (uvHeightPercentage / uvWidthPercentage);
    }

    void SetScale(ref Vector4 uv, float scale)
    {
      uv.z = scale;
      uv.w = aspect * scale;
    }

    void SetPosition(ref Vector4 uv, float viewPortX, float viewPortY, float scale)
    {
      // Inverse of GetViewPortPosition: at scale 2, viewport x 0.5 gives uv.x 0.5 - 0.5/2 = 0.25,
      // and reading it back gives -(0.25-0.5)*2 = 0.5.
      uv.x = 0.5f - viewPortX / scale;
      uv.y = 0.5f - viewPortY / (aspect * scale);
    }

    Vector2 GetViewPortPosition(Vector4 uv)
    {
      var scale = uv.z;

      // Undoes SetPosition using the scale stored in uv.z, so FadeOut can resume from the
      // material's current values.
      float viewPortX = -(uv.x - 0.5f) * scale;
      float viewPortY = -(uv.y - 0.5f) * scale * aspect;

      return new Vector2(viewPortX, viewPortY);
    }
  }
}
