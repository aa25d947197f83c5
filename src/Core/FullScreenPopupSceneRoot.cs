/*
 * Scene root for full-screen popups, adding the Image whose material carries the radial mask that
 * the full-screen controller animates.
 */
using UnityEngine.UI;

namespace Alsanor.Adv5.Core
{
  public class FullScreenPopupSceneRoot<TSceneRoot, TSceneController> : PopupSceneRoot<TSceneRoot, TSceneController>
    where TSceneRoot : FullScreenPopupSceneRoot<TSceneRoot, TSceneController>
    where TSceneController : FullScreenPopupSceneController<TSceneController, TSceneRoot>
  {
    public Image RadialMask;
  }
}
