/*
 * Base Unity view for friends list cards, exposing the serialized canvas group and no scaler.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Shared;

namespace Alsanor.Adv5.Island
{
    public class FriendsListCardView : MonoBehaviour, ICellView, IListCard
    {
        [SerializeField] protected CanvasGroup canvasGroup;
        public virtual CanvasGroup CanvasGroup => canvasGroup;

        public virtual HorizontalCellViewScaler Scaler => null;
    }
}
