// A scroll list of cell containers as the snapping and paging code sees it (ScrollRectController, BasicScrollRectController).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Core
{
    public interface IScrollRectController
    {
        ScrollRect ScrollRect { get; }
        RectTransform ViewPort { get; }
        RectTransform Content { get; }
        float Velocity { get; }
        float ViewPortPivotPosition { get; }
        bool AnyCellContainer { get; }
        ICellContainer FirstCellContainer { get; }
        ICellContainer LastCellContainer { get; }
        IEnumerable<ICellContainer> GetActiveCells();
    }
}
