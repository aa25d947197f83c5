/*
 * Controller for an overlay scene that applies the scene camera settings to its camera on init and
 * can move game objects onto the layer named EffectOverlay.
 */
using System.Collections;
using UnityEngine;

namespace Alsanor.Adv5.Core
{
  public class SceneEffectOverlayController : SceneController<SceneEffectOverlayController, SceneEffectOverlayRoot>
  {
    static readonly int EffectOverlayLayer = LayerMask.NameToLayer("EffectOverlay");

    public override IEnumerator Init()
    {
      SceneRoot.Camera.ApplySceneCameraSettings();

      return base.Init();
    }

    public void RenderWithEffectOverlayCamera(GameObject gameObject)
    {
      // Sets only this object's layer; its children keep theirs.
      gameObject.layer = EffectOverlayLayer;
    }
  }
}
