/*
 * Wraps a RectTransform as an ICellContainer and exposes it read-only, so plain layout children
 * can be treated as cells.
 */
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public class BasicCellContainer : ICellContainer
    {
        private readonly RectTransform rectTransform;

        public BasicCellContainer(RectTransform rectTransform)
        {
            this.rectTransform = rectTransform;
        }

        public RectTransform RectTransform => this.rectTransform;
    }
}
