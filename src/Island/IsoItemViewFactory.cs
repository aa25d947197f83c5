/*
 * Builds the scene view for one iso item state. It instantiates the shared prefab under the
 * container and wraps it in an injected view controller with sprites from the registry. It then
 * adds an optional collider, ground tile and shrub highlight, and registers the controller with
 * the service. Init must be called with the prefab and containers before Create.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class IsoItemViewFactory
    {
        private IsoItemView prefab;
        private Transform container;
        private Transform groundTileContainer;
        private ParticleSystem shrubsHighlight;

        [Inject] public IsoItemSpriteRegistry IsoItemSpriteRegistry {private get; set; }
        [Inject] public IsoItemViewControllerService IsoItemViewControllerService {private get; set; }
        [Inject] public InjectionFactory InjectionFactory {private get; set; }

        public void Init(IsoItemView prefab, Transform container, Transform groundTileContainer, ParticleSystem shrubsHighlight)
        {
            this.prefab = prefab;
            this.container = container;
            this.groundTileContainer = groundTileContainer;
            this.shrubsHighlight = shrubsHighlight;
        }

        public IsoItemViewController Create(IsoItemState isoItem)
        {
            var isoItemView = CreatePrefab();
            var isoItemViewController = CreateController(isoItem, isoItemView);
            AttachCollider(isoItem, isoItemViewController);
            AttachGroundTile(isoItem, isoItemViewController);
            CreateShrubEffect(isoItem, isoItemView);
            // Registration comes last, once the controller is fully set up.
            // IslandSelectionProvider looks controllers up through this service, by item or by
            // view.
            IsoItemViewControllerService.Add(isoItem, isoItemViewController);

            return isoItemViewController;
        }

        private void CreateShrubEffect(IsoItemState isoItem, IsoItemView view)
        {
            // The highlight is added only to shrubs received in the current session.
            if (isoItem.Config.Category == IsoItemCategory.Shrub && isoItem.ReceivedThisSession)
            {
                view.TopItemParticles = UnityEngine.Object.Instantiate(shrubsHighlight);
                view.TopItemParticles.transform.SetParent(view.gameObject.transform);
                view.TopItemParticles.transform.localPosition = Vector3.zero;
                // The particles' sorting order is the item sprite's order plus the
                // ConstructionParticles offset, so they layer relative to their own item.
                view.TopItemParticles.GetComponent<Renderer>().sortingOrder = view.Item.sortingOrder +
                    IsoItemSortingOrder.ConstructionParticles;
            }
        }

        private IsoItemView CreatePrefab()
        {
            var isoItemView = UnityEngine.Object.Instantiate(prefab);
            // SetParent with false keeps the prefab's local transform values, and the scale is
            // then forced to one.
            isoItemView.transform.SetParent(container, false);
            isoItemView.transform.localScale = Vector3.one;

            return isoItemView;
        }

        private IsoItemViewController CreateController(IsoItemState isoItem, IsoItemView view)
        {
            var sprite = IsoItemSpriteRegistry.GetSprite(isoItem, true);
            var shadowSprite = IsoItemSpriteRegistry.GetShadowSprite(isoItem);
            var animationFrames = IsoItemSpriteRegistry.GetAnimationFrames(isoItem);
            var viewController = InjectionFactory.Create<IsoItemViewController>();
            viewController.Init(view, isoItem, animationFrames);
            viewController.SetSprite(sprite);
            viewController.SetShadowSprite(shadowSprite);

            return viewController;
        }

        private void AttachCollider(IsoItemState isoItem, IsoItemViewController controller)
        {
            var isoItemCollider = IsoItemSpriteRegistry.GetCollider(isoItem);
            // If the registry has no collider for an item, none is added, and hit tests then find
            // that item only through its grid cells.
            if (isoItemCollider != null)
            {
                controller.AddCollider(isoItemCollider);
            }
        }

        private void AttachGroundTile(IsoItemState isoItem, IsoItemViewController controller)
        {
            // Only decorations and buildings get a ground tile, and it is placed under the
            // separate ground tile container.
            if (isoItem.Config.Category == IsoItemCategory.Decoration ||
                isoItem.Config.Category == IsoItemCategory.Building)
            {
                var sprite = IsoItemSpriteRegistry.GetGroundTile(isoItem);
                controller.AddGroundTile(sprite, groundTileContainer);
            }
        }
    }
}
