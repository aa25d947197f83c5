/*
 * Inspector references for one HUD layout: its group type, root rect and each resource counter
 * view it holds.
 */
using UnityEngine;

namespace Alsanor.Adv5.Hud {
  public class HudGroup : MonoBehaviour {
    public HudGroupType Type;
    public RectTransform RectTransform;
    public CoinsHudView CoinsHud;
    public DiamondsHudView DiamondsHud;
    public EnergyHudView EnergyHud;
    public ResourceHudView StarsHud;
    public FlowersHudView FlowersHud;
    public VideoAdHudView VideoAdHud;
    public MasteryboxHudView MasteryboxHud;
  }
}
