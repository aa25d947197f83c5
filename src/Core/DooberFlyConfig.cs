/*
 * Plain settings object for one doober flight: its direction, flourish and collision flags, input
 * blocking, the resource it carries, a screen position and a sorting order.
 */
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public class DooberFlyConfig
    {
        public DooberFlyDirection Direction;
        public bool ShowFlourish;
        public bool KeepCollision = true;
        public bool BlockInput;
        public bool UseDooberResourceAmount;
        public DooberResource Resource;
        public Vector2 ScreenPos;
        public int SortingOrder;
    }
}
