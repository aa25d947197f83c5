/*
 * Sets up and tears down the isometric island scene. Init wires the scene root's views into
 * injected services in a fixed order, builds views for the current iso items, hides items covered
 * by regions, refreshes decoration connections, starts loading island music and hooks the
 * per-frame water update. Touch, drag and zoom input are set up separately through
 * InitTouchInteraction and InitMovementInteraction, which create controllers and subscribe them to
 * the scene's TouchInteractionReceiver. Dispose and RemoveListeners undo those subscriptions. The
 * camera starts disabled and is switched on, together with the input canvas, by
 * SetCameraAndInputActive.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class IslandIsometryController : SceneController<IslandIsometryController, IslandIsometryRoot>, IBackButtonHandler
    {
        /// <summary>
        /// Created only by InitTouchInteraction, so it stays null until then.
        /// </summary>
        private IslandTouchController islandTouchController;
        /// <summary>
        /// Created only by InitMovementInteraction. Zoom, ZoomAsync, GetNormalizedZoomValue and
        /// LookAt use it without a null check, so that method must run before any of them.
        /// </summary>
        private IslandZoomController islandZoomController;

        private IsometryWaterController isometryWaterController;

        [Inject]
        public AssetBundleService AssetBundleService { private get; set; }

        [Inject]
        public IsoItemStateService IsoItemStateService { private get; set; }

        [Inject]
        public GridMap GridMap { private get; set; }

        [Inject]
        public IsoItemViewControllerService IsoItemViewControllerService { private get; set; }

        [Inject]
        public IslandSelectionProvider IslandSelectionProvider { private get; set; }

        [Inject]
        public IsoItemSpriteRegistry IsoItemSpriteRegistry { private get; set; }

        [Inject]
        public IsoItemViewFactory IsoItemViewFactory { private get; set; }

        [Inject]
        public IslandMovementController IslandMovementController { private get; set; }

        [Inject]
        public SelectionViewController SelectionViewController { private get; set; }

        [Inject]
        public ClientConfigService ClientConfigService { private get; set; }

        [Inject]
        public RegionConfigService RegionConfigService { private get; set; }


        /// <summary>
        /// The sprite registry and view factory are initialised before CreateIsoItemViews uses the
        /// factory. RefreshIsoItems looks up each item's view controller, so it runs after the
        /// views are created. The camera stays disabled until SetCameraAndInputActive(true).
        /// </summary>
        public override IEnumerator Init()
        {
            SceneRoot.IsoCamera.enabled = false;

            InitIsoItemSpriteRegistry();
            InitSelectionViewController();
            InitIslandSelectionProvider();
            InitIsoItemViewFactory();
            InitInteractionBoundary();
            InitWater();
            CreateIsoItemViews();
            RefreshIsoItems();
            RefreshConnectables();

            StartIslandMusicDownload();

            SceneRoot.UpdateAction = OnUpdate;

            return base.Init();
        }

        /// <summary>
        /// The boat uses the scene root's single boat view instead of the factory, and its
        /// controller is registered under its state in IsoItemViewControllerService.
        /// </summary>
        private void InitVisitFriendsBoat(IsoItemState boatItemState)
        {
            var boatController = InjectionFactory.Create<IsometryVisitFriendsBoatController>();
            boatController.Init(SceneRoot.IsometryVisitFriendsBoatView, boatItemState);
            IsoItemViewControllerService.Add(boatItemState, boatController);
        }

        /// <summary>
        /// Same as the boat, but with the scene's single plane view.
        /// </summary>
        private void InitPlane(IsoItemState planeItemState)
        {
            var planeController = InjectionFactory.Create<IsometryPlaneViewController>();
            planeController.Init(SceneRoot.IsometryPlaneView, planeItemState);
            IsoItemViewControllerService.Add(planeItemState, planeController);
        }

        /// <summary>
        /// Runs each frame through SceneRoot.UpdateAction. The null check covers any frame before
        /// InitWater has run.
        /// </summary>
        private void OnUpdate()
        {
            if (isometryWaterController != null)
                isometryWaterController.UpdateWater();
        }

        /// <summary>
        /// UpdateAction is replaced with an empty delegate rather than null, so the water update
        /// stops while the action stays callable.
        /// </summary>
        public override void Dispose()
        {
            RemoveListeners();
            SceneRoot.UpdateAction = () => { };
            IslandMovementController.SafeDispose();
            islandZoomController.SafeDispose();
        }

        public void InitTouchInteraction()
        {
            InitTouchControllers();
            AddTouchListener();
        }

        public void InitMovementInteraction()
        {
            InitMovementControllers();
            AddMovementListeners();
        }

        public void Zoom(float zoomNormalised, float speed = 0f)
        {
            islandZoomController.Zoom(zoomNormalised, speed);
        }

        public YieldInstruction ZoomAsync(float zoomNormalised, float speed = 0)
        {
            return islandZoomController.ZoomAsync(zoomNormalised, speed);
        }
        public float GetNormalizedZoomValue() {
            return islandZoomController.GetNormalizedZoomValue();
        }

        public void LookAt(Vector2 pos)
        {
            islandZoomController.LookAt(pos);
        }

        private void InitWater()
        {
            isometryWaterController = InjectionFactory.Create<IsometryWaterController>();
            isometryWaterController.Init(SceneRoot.IsometryWaterView);
        }

        private void InitSelectionViewController()
        {
            SelectionViewController.Init(SceneRoot.SelectionView);
        }

        private void InitIslandSelectionProvider()
        {
            IslandSelectionProvider.Init(SceneRoot.IsoCamera);
        }

        private void InitTouchControllers()
        {
            islandTouchController = InjectionFactory.Create<IslandTouchController>();
            islandTouchController.Init();
        }

        /// <summary>
        /// The interaction collider's offset and size become the centre and size of the bounds
        /// shared by the movement and zoom controllers.
        /// </summary>
        private void InitMovementControllers()
        {
            var bounds = new Bounds(SceneRoot.InteractionBoundary.offset, SceneRoot.InteractionBoundary.size);
            IslandMovementController.Init(bounds, SceneRoot.IsoCamera);
            islandZoomController = new IslandZoomController(bounds, SceneRoot.IsoCamera, ClientConfigService.AssetResolution);
        }

        private void AddTouchListener()
        {
            if (islandTouchController != null)
            {
                SceneRoot.TouchInteractionReceiver.OnPointerClickAction += islandTouchController.OnPointerClick;
            }

        }

        private void AddMovementListeners()
        {
            if (IslandMovementController != null)
            {
                SceneRoot.TouchInteractionReceiver.OnBeginDragAction += IslandMovementController.OnBeginDrag;
                SceneRoot.TouchInteractionReceiver.OnDragAction += IslandMovementController.OnDrag;
                SceneRoot.TouchInteractionReceiver.OnEndDragAction += IslandMovementController.OnEndDrag;
            }

            if (islandZoomController != null)
            {
                SceneRoot.TouchInteractionReceiver.OnScrollAction += islandZoomController.OnScroll;
                SceneRoot.TouchInteractionReceiver.OnEndScrollAction += islandZoomController.OnEndScroll;
                SceneRoot.TouchInteractionReceiver.OnPinchAction += islandZoomController.OnPinch;
                SceneRoot.TouchInteractionReceiver.OnEndPinchAction += islandZoomController.OnEndPinch;
            }
        }

        /// <summary>
        /// The null checks cover controllers that were never created because the matching Init
        /// method was not called. Removing a handler that was never added is a no-op for C# events.
        /// </summary>
        protected override void RemoveListeners()
        {
            if (islandTouchController != null)
            {
                SceneRoot.TouchInteractionReceiver.OnPointerClickAction -= islandTouchController.OnPointerClick;
            }

            if (IslandMovementController != null)
            {
                SceneRoot.TouchInteractionReceiver.OnBeginDragAction -= IslandMovementController.OnBeginDrag;
                SceneRoot.TouchInteractionReceiver.OnDragAction -= IslandMovementController.OnDrag;
                SceneRoot.TouchInteractionReceiver.OnEndDragAction -= IslandMovementController.OnEndDrag;
            }

            if (islandZoomController != null)
            {
                SceneRoot.TouchInteractionReceiver.OnScrollAction -= islandZoomController.OnScroll;
                SceneRoot.TouchInteractionReceiver.OnEndScrollAction -= islandZoomController.OnEndScroll;
                SceneRoot.TouchInteractionReceiver.OnPinchAction -= islandZoomController.OnPinch;
                SceneRoot.TouchInteractionReceiver.OnEndPinchAction -= islandZoomController.OnEndPinch;
            }
        }

        /// <summary>
        /// Boats and planes get dedicated controllers, and regions with no config at their Origin
        /// are skipped. Every other item gets a view from the factory.
        /// </summary>
        private void CreateIsoItemViews()
        {
            foreach (var isoItem in IsoItemStateService.CurrentIsoItems)
            {
                if (isoItem.Config.Category == IsoItemCategory.Boat)
                {
                    InitVisitFriendsBoat(isoItem);
                }
                else if (isoItem.Config.Category == IsoItemCategory.Plane)
                {
                    InitPlane(isoItem);
                }
                else
                {
                    if (isoItem.Config.Category == IsoItemCategory.Region &&
                        RegionConfigService.ConfigAt(isoItem.Origin) == null)
                    {
                        continue;
                    }

                    IsoItemViewFactory.Create(isoItem);
                }
            }
        }

        /// <summary>
        /// An item is hidden when the tile at its Origin returns a region, since IsoItemAt reads
        /// the cloud grid first. Only the origin tile is tested, so an item lying partly under a
        /// region stays visible. Regions, boats and planes are left out.
        /// </summary>
        public void RefreshIsoItems()
        {
            var isoItems = IsoItemStateService.CurrentIsoItems.Where(o => o.Config.Category != IsoItemCategory.Region &&
                    o.Config.Category != IsoItemCategory.Boat && o.Config.Category != IsoItemCategory.Plane);

            foreach (var isoItem in isoItems)
            {
                var isCovered = GridMap.IsoItemAt(isoItem.Origin);
                var isActive = isCovered == null || isCovered.Config.Category != IsoItemCategory.Region;
                IsoItemViewControllerService.GetViewController(isoItem).SetActive(isActive);
            }
        }

        /// <summary>
        /// Passes all Decoration items to UpdateConnectedNeighboursCommand and runs it at once.
        /// </summary>
        public void RefreshConnectables()
        {
            var decorations = IsoItemStateService.CurrentIsoItems.FindWithCategory(IsoItemCategory.Decoration);
            InjectionFactory.Create<UpdateConnectedNeighboursCommand>(decorations).Execute();
        }

        /// <summary>
        /// Runs as a coroutine and plays the clip as music from the callback once
        /// AssetBundleService delivers it.
        /// </summary>
        private void StartIslandMusicDownload()
        {
            Coroutines.Coroutines.Start(AssetBundleService.LoadAssetAsyncIfAvailable<AudioClip>(AssetBundleConstants.IslandMusicBundleName,
                AssetBundleConstants.IslandMusicAssetName,
                audioClip => { AudioService.PlayMusic(audioClip); }));
        }

        private void InitIsoItemSpriteRegistry()
        {
            IsoItemSpriteRegistry.Init(SceneRoot.FallbackSprites);
        }

        private void InitIsoItemViewFactory()
        {
            IsoItemViewFactory.Init(SceneRoot.IsoItemViewPrefab, SceneRoot.IsoItemContainer,
                SceneRoot.GroundTilesContainer, SceneRoot.ShrubHighlightParticleSystem);
        }

        /// <summary>
        /// Only the collider component is disabled. Its offset and size are still read as data by
        /// InitMovementControllers.
        /// </summary>
        private void InitInteractionBoundary()
        {
            SceneRoot.InteractionBoundary.enabled = false;
        }

        /// <summary>
        /// Loads the quit popup additively over the island and calls Init on its controller after
        /// loading.
        /// </summary>
        public void OnBackButton()
        {
            PopupLoader.Load<QuitPopupRoot, QuitPopupController>(LoadSceneMode.Additive,
                afterLoad: (controller) => controller.Init());
        }

        /// <summary>
        /// Toggles the iso camera and the input canvas's GameObject together.
        /// </summary>
        public void SetCameraAndInputActive(bool value)
        {
            SceneRoot.IsoCamera.enabled = value;
            SceneRoot.InputCanvas.gameObject.SetActive(value);
        }
    }
}
