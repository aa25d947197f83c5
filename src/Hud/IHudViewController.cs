// Controls one resource display of the HUD (coins, diamonds, energy, ...); HudViewControllerService keeps one per resource.
using System;
using UnityEngine;

namespace Alsanor.Adv5.Hud
{
    public interface IHudViewController : IDisposable
    {
        void OnRegistered(ResourceHudView hudView, HudGroupType groupType);
        void UpdateResource(bool isAnimated = true);
        void ForceUpdateResource(bool isAnimated = true);
        void ForceUpdateResource(int addValue);
        void PreventUpdate();
        void ContinueUpdate();
        void FlashIcon(bool flashingActive);
        Vector2 IconScreenPosition();
    }
}
