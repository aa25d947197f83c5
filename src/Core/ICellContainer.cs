// One cell slot of a scroll list (CellContainer, BasicCellContainer), placed by its RectTransform.
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public interface ICellContainer
    {
        RectTransform RectTransform { get; }
    }
}
