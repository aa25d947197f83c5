/*
 * Resource HUD view with an add button and a flag for showing it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Hud {
  [ExecuteInEditMode]
  public class CoinsHudView : ResourceHudView {
    public bool ShowAddButton;
    public Button AddButton;
  }
}
