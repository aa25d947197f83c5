// One state (view) of the island context menu; IslandContextMenuController shows one at a time.
using System;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public interface IContextMenuStateController : IDisposable
    {
        void Display(IsoItemState isoItem);
        void Hide();
        void Update();
        void OnBackButton();
    }
}
