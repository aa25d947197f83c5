/*
 * Scene root exposing the countdown label that HiddenObjectWaitingController rewrites.
 */
using Alsanor.Adv5.Core;
using TMPro;

namespace Alsanor.Adv5.HiddenObject {
  public class HiddenObjectWaitingRoot : SceneRoot<HiddenObjectWaitingRoot, HiddenObjectWaitingController> {
    public TextMeshProUGUI TitleText;
  };
}
