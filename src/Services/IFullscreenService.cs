// Browser fullscreen mode (WebGL/Null variants).
using System;

namespace Alsanor.Adv5.Services
{
    public interface IFullscreenService
    {
        Action OnFullscreenStateChanged { get; set; }
        bool IsFullscreen();
        void ToggleFullscreen();
    }
}
