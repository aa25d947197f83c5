/*
 * Turns the bow highlight on the garden chairs' construction view on or off. Execute finds the
 * garden-chairs item state and asks the construction controller for that item's view controller.
 * It then asserts that the view controller exists and sets or removes the bow highlight, depending
 * on the constructor flag.
 */
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Tutorial
{
    public class HighlightChairConstructionCommand : ICommand
    {
        /// <summary>
        /// When true, Execute sets the bow highlight; when false, it removes the highlight.
        /// </summary>
        private readonly bool highlight;

        public HighlightChairConstructionCommand(bool highlight)
        {
            this.highlight = highlight;
        }

        #region Properties

        [Inject]
        public IsoItemStateService IsoItemStateService { private get; set; }

        [Inject]
        public IslandConstructionController IslandConstructionController { private get; set; }

        #endregion

        #region ICommand Members

        public void Execute()
        {
            var garden_chairs = IsoItemStateService.CurrentIsoItems.Where(item => item.Id == FunnelConstants.GardenChairsId).First();
            // If no current item has the garden-chairs id, First on the line above throws before
            // this lookup runs.
            var island_contructionController = IslandConstructionController.GetContructionController(garden_chairs);
            // The assert message names the item id, so a failed lookup can be traced to that item.
            Assert.That(island_contructionController != null, "Could not find IsoItemConstructionViewController for item: " + garden_chairs.Id);
            if (highlight)
            {
                island_contructionController.SetBowHighlight();
            }
            else
            {
                island_contructionController.RemoveBowHighlight();
            }
        }

        #endregion
    }
}
