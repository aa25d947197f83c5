/*
 * Scene root holding the camera that SceneEffectOverlayController configures.
 */
using UnityEngine;

namespace Alsanor.Adv5.Core
{
  public class SceneEffectOverlayRoot : SceneRoot<SceneEffectOverlayRoot, SceneEffectOverlayController>
  {
    public Camera Camera;
  }
}
