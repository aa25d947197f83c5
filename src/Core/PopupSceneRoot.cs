/*
 * Fields shared by popup roots: the canvas group whose alpha the fades drive and the panel that is
 * scaled and re-pivoted.
 */
using UnityEngine;

namespace Alsanor.Adv5.Core
{
  public class PopupSceneRoot<TSceneRoot, TSceneController> : SceneRoot<TSceneRoot, TSceneController>
    where TSceneRoot : PopupSceneRoot<TSceneRoot, TSceneController>
    where TSceneController : PopupSceneController<TSceneController, TSceneRoot>
  {
    public CanvasGroup RootCanvasGroup;
    public RectTransform PopupPanel;
  }
}
