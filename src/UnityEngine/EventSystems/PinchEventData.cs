// The game's two-finger pinch event: the pointer data of the touching fingers, from which the pinch factor (finger
// distance now / before: above 1 when the fingers spread), the centre and the centre's move are derived; and the
// handler interfaces of the pinch phases (delivered like the pointer events of UnityEngine.EventSystems).
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class PinchEventData : BaseEventData
    {
        public readonly List<PointerEventData> data = new List<PointerEventData>();

        public PinchEventData(EventSystem eventSystem, IEnumerable<PointerEventData> touches) : base(eventSystem)
        {
            data.AddRange(touches);
        }

        public Vector2 position
        {
            get { return Average(data.Select(touch => touch.position)); }
        }

        public Vector2 moveDelta
        {
            get { return Average(data.Select(touch => touch.delta)); }
        }

        public float pinchFactor
        {
            get
            {
                if (data.Count < 2)
                {
                    return 1f;
                }
                var now = Vector2.Distance(data[0].position, data[1].position);
                var before = Vector2.Distance(data[0].position - data[0].delta, data[1].position - data[1].delta);
                return before > 0f ? now / before : 1f;
            }
        }

        private static Vector2 Average(IEnumerable<Vector2> values)
        {
            var list = values.ToList();
            var sum = Vector2.zero;
            list.ForEach(value => sum += value);
            return list.Count > 0 ? sum / list.Count : sum;
        }
    }
}

namespace Alsanor.Adv5.Core
{
    public interface IBeginPinchHandler : IEventSystemHandler
    {
        void OnBeginPinch(PinchEventData eventData);
    }

    public interface IPinchHandler : IEventSystemHandler
    {
        void OnPinch(PinchEventData eventData);
    }

    public interface IEndPinchHandler : IEventSystemHandler
    {
        void OnEndPinch(PinchEventData eventData);
    }
}
