// The game's shortcut for the grid position at the middle of a camera's screen (see Grid).
using Alsanor.Adv5.Core;
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public static class GridCameraExtensions
    {
        public static IntVector ScreenCenterToGridPosition(this Camera camera)
        {
            return Grid.ScreenCenterToGridPosition(camera);
        }
    }
}
