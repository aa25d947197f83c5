/*
 * Opens the shop popup, optionally anchored to a UI origin and focused on one item. The item id is
 * resolved to a config before loading, and an id that doesn't resolve passes null. After the popup
 * loads, Init receives the origin and config. Once its future finishes, the time elapsed since
 * Execute began is logged in seconds.
 */
using System;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Log = NLog.Log;
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class ShowShopCommand : ICommand
    {
        [Inject] public SceneLoader SceneLoader { private get; set; }
        [Inject] public IsoItemConfigService IsoItemConfigService { private get; set; }
        [Inject] public PopupLoader PopupLoader { private get; set; }

        private readonly Log Log = Log.Logger<ShowShopCommand>();

        private readonly string isoItemId;
        private readonly RectTransform origin;

        /// <summary>
        /// Each constructor leaves the fields it doesn't set null, so origin and isoItemId are
        /// optional independently of each other.
        /// </summary>
        public ShowShopCommand()
        {
        }

        public ShowShopCommand(string isoItemId)
        {
            this.isoItemId = isoItemId;
        }


        public ShowShopCommand(RectTransform origin)
        {
            this.origin = origin;
        }

        public ShowShopCommand(RectTransform origin, string isoItemId)
        {
            this.origin = origin;
            this.isoItemId = isoItemId;
        }

        public void Execute()
        {
            var optionalIsoItemConfig = IsoItemConfigService.GetConfig(isoItemId);
            IsoItemConfig isoItemConfig = optionalIsoItemConfig.HasValue ? optionalIsoItemConfig.Value : null;

            // Wall-clock start for the log; the measured span covers popup loading plus Init.
            DateTime startTime = DateTime.Now;
            PopupLoader.Load<ShopPopupRoot, ShopPopupController>(afterLoad: controller =>
            {
                return controller.Init(origin, isoItemConfig).ContinueWith(() =>
                {
                    Log.Info("Opened Shop in {0}s.", (DateTime.Now - startTime).TotalSeconds);
                });
            });
        }
    }
}
