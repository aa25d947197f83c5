// The island's tooltips over iso items (TooltipsController; NullTooltipsController shows none).
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public interface ITooltipsController : IDisposable
    {
        void Init(IslandTooltipsRoot view);
        void Refresh();
        void Display();
        void Hide();
        void CreateTooltip(IsoItemState isoItem);
        bool RemoveTooltip(IsoItemState isoItem);
        void ExecuteTooltipAction(IsoItemState isoItem);
        List<IslandTooltipView> GetActiveTooltips();
        List<T> GetActiveTooltips<T>() where T : IslandTooltipView;
        void TrySetActiveAndSort(IslandTooltipView tooltip);
        void RemoveFromActiveTooltips(IslandTooltipView tooltip);
        void RegisterSingleTooltipDisplay<T>(T tooltipDisplay, int sortingIndex) where T : TooltipViewController;
        void UnregisterSingleTooltipDisplay<T>(int sortingIndex) where T : TooltipViewController;
        bool ShouldRespond<T>(T tooltipDisplay) where T : TooltipViewController;
    }
}
