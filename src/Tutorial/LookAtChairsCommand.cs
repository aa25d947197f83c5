/*
 * Points the island camera at the garden chairs and zooms to the tutorial's chair zoom level.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;

namespace Alsanor.Adv5.Tutorial
{
    class LookAtChairsCommand : ICommand
    {
        #region ICommand Members

        public void Execute()
        {
            // Uses the fixed grid position of the garden chairs, 1 as the second argument, and top
            // alignment.
            var destination = Grid.WorldPositionUsingAlignment(
                FunnelConstants.GardenChairsPosition,
                1,
                Alignment.Top);

            destination.y += FunnelConstants.GardenChairsCameraOffsetY; //slide rotation target down

            // The camera looks at the offset target before zooming; both calls are made
            // synchronously in this order.
            IslandIsometryController.LookAt(destination);
            IslandIsometryController.Zoom(FunnelConstants.GardenChairsCameraZoom);
        }

        #endregion

        #region Injects

        [Inject]
        public IslandIsometryController IslandIsometryController { private get; set; }

        #endregion
    }
}
