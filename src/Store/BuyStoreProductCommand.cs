/*
 * Buys a store product through in-app purchasing while a blocking layer covers the screen, then
 * rewards a successful purchase with flying doobers. Execute chains three steps: loading the
 * blocking layer, the purchase, and a completion callback. The callback closes the layer whatever
 * the outcome; on success it holds the HUD counter for the bought resource and starts the doober
 * animation. The product's store category, read once in the constructor, picks the resource type
 * and reward type from dooberResources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Shared;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Store
{
    public class BuyStoreProductCommand : ICommandAsync
    {
        private readonly StoreProduct storeProduct;
        private readonly int sortingOrder;
        private readonly StoreCategory productStoreCategory;
        /// <summary>
        /// Maps each category to a pair: the resource type for the HUD and doobers, and the reward
        /// type used to read the amount. Only Coins, Diamonds and Starbox are keys, and the success
        /// path indexes the map directly, so the product must be in one of these categories.
        /// </summary>
        private readonly Dictionary<StoreCategory, Tuple<ResourceType, RewardType>> dooberResources = new Dictionary<StoreCategory, Tuple<ResourceType, RewardType>>
        {
            {StoreCategory.Coins, new Tuple<ResourceType, RewardType>(ResourceType.Coin, RewardType.Currency)},
            {StoreCategory.Diamonds, new Tuple<ResourceType, RewardType>(ResourceType.Diamond, RewardType.Currency)},
            {StoreCategory.Starbox, new Tuple<ResourceType, RewardType>(ResourceType.Masterybox, RewardType.Starbox)},
        };

        public BuyStoreProductCommand(StoreProduct storeProduct, int sortingOrder)
        {
            this.storeProduct = storeProduct;
            this.sortingOrder = sortingOrder;
            productStoreCategory = storeProduct.Config.Category;
        }

        [Inject] public HudViewControllerService HudViewControllerService { private get; set; }

        [Inject] public InAppPurchasingService InAppPurchasingService { private get; set; }

        [Inject] public SceneLoader SceneLoader { private get; set; }

        [Inject] public InjectionFactory InjectionFactory { private get; set; }

        public IEnumerator Execute()
        {
            return BlockScreen()
                .ContinueWith(() => InAppPurchasingService.BuyStoreProduct(storeProduct))
                .OnComplete(success => OnPurchaseComplete(success));
        }

        private IEnumerator BlockScreen()
        {
            return SceneLoader.Load<BlockingLayerController>(typeof(BlockingLayerRoot), LoadSceneMode.Additive, false);
        }

        private void OnPurchaseComplete(bool success)
        {
            UnblockScreen();
            // On failure only the blocking layer is closed; no doobers spawn and the HUD is left
            // alone.
            if (success)
            {
                var hudViewController = HudViewControllerService.GetController(dooberResources[productStoreCategory].Item1);
                hudViewController.PreventUpdate();
                SpawnDoobers();
            }
        }

        private void SpawnDoobers()
        {
            // The amount is the product's reward of the mapped reward type; for example, a
            // Diamonds product uses its Currency reward.
            var resource = new DooberResource
            {
                Type = dooberResources[productStoreCategory].Item1,
                Amount = storeProduct.SingleRewardOrDefault(dooberResources[productStoreCategory].Item2).Amount,
            };
            // Doobers start at the screen centre, for example (960, 540) on a 1920x1080 screen,
            // and use the sorting order passed to the constructor.
            DooberFlyConfig config = new DooberFlyConfig
            {
                Direction = DooberFlyDirection.ToResource,
                Resource = resource,
                ScreenPos = new UnityEngine.Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height) * 0.5f,
                SortingOrder = sortingOrder,
                ShowFlourish = true,
                BlockInput = true,
            };
            // The fly command is started from the completion callback, not chained into Execute's
            // enumerator.
            InjectionFactory.Create<ResourceDooberFlyCommand>(resource.Type, config).Execute().StartAndCatch();
        }

        private void UnblockScreen()
        {
            // Looks up the controller that BlockScreen loaded; if none is loaded, nothing is
            // closed.
            BlockingLayerController blockingLayerController = (BlockingLayerController)SceneLoader.GetLoadedController(typeof(BlockingLayerController));

            if (blockingLayerController != null)
            {
                blockingLayerController.Close();
            }
        }
    }
}
