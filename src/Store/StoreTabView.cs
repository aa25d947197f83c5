/*
 * Holds one store tab's button, animator and animation event dispatcher.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Store
{
  public class StoreTabView : MonoBehaviour
  {
    public Button Button;
    public Animator Animator;
    public AnimationEventDispatcher AnimationEventDispatcher;
  }
}
