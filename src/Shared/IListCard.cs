// A card of a horizontal list that fades (CanvasGroup) and scales with its distance to the centre.
using Alsanor.Adv5.Core;
using UnityEngine;

namespace Alsanor.Adv5.Shared
{
    public interface IListCard
    {
        CanvasGroup CanvasGroup { get; }
        HorizontalCellViewScaler Scaler { get; }
    }
}
