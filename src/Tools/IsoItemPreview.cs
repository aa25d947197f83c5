/*
 * Starts the item preview scene. Awake builds a static injection binder, binds scene objects and
 * shared services into it, and creates the interaction controller. A chained coroutine then
 * creates the two importers and the LayoutManager before the first Reimport. Reimport runs each
 * importer, gathers their errors into numbered text for the error panel, hides the context menu
 * and reloads the layouts. IsoItemPreviewRoot holds scene references and turns key presses into
 * level-change and duplicate callbacks. IsoToolContextMenu forwards its two button clicks to
 * assignable actions.
 */
using System;
using System.Collections.Generic;
using strange.extensions.injector.impl;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Tools;
using Alsanor.Coroutines;

// ReSharper disable once CheckNamespace
namespace Alsanor.Adv5.Tools
{
    public class IsoItemPreview : MonoBehaviour
    {
        public LayoutManager LayoutManager { private get; set; }
        /// <summary>
        /// Static, so other code can reach the binder, and each Awake replaces it with a new one.
        /// </summary>
        public static InjectionBinder Binder { get; private set; }

        public IsoItemPreviewRoot PreviewRoot;
        public Camera MainCamera;
        private IsoItemInteractionController InteractionController;
        private IsoItemManager IsoItemManager;
        protected InjectionFactory InjectionFactory;

        private string errorLogReport;

        private readonly List<IsoBaseImporter> importer = new List<IsoBaseImporter>();

        protected void Awake()
        {
            // The binder and factory must exist before BindContext binds values and before
            // anything is created through the factory.
            SetupInjectionBinder();
            BindContext();

            InteractionController = InjectionFactory.Create<IsoItemInteractionController>();
            InteractionController.Init();
            // InitImporter runs before Reimport because Reimport uses the importer list and the
            // LayoutManager that InitImporter creates.
            Coroutines.Coroutines.Start(
                Coroutines.Coroutines.ContinueWith(Coroutines.Coroutines.ContinueWith(Coroutines.Coroutines.Empty(), InitImporter),
                    Reimport));
        }

        private void BindContext()
        {
            Binder.Bind<TouchInteractionReceiver>().ToValue(PreviewRoot.TouchInteractionReceiver);
            IsoItemManager = new IsoItemManager();
            Binder.Bind<IsoItemManager>().ToValue(IsoItemManager);
            Binder.Bind<IsoItemPreviewRoot>().ToValue(PreviewRoot);
            Binder.Bind<Camera>().ToValue(MainCamera);
            IsoItemFactory isoItemFactory = new IsoItemFactory();
            Binder.Bind<IsoItemFactory>().ToValue(isoItemFactory);
        }

        private void SetupInjectionBinder()
        {
            Binder = new InjectionBinder();
            InjectionFactory = new InjectionFactory(Binder.injector);
            Binder.Bind<strange.extensions.injector.api.IInjector>().ToValue(Binder.injector);
            Binder.Bind<InjectionFactory>().ToValue(InjectionFactory);
            // At this point only the injector and the factory are bound.
            Binder.injector.Inject(this);
        }

        private void InitImporter()
        {
            importer.Add(InjectionFactory.Create<ConnectableImporter>());
            importer.Add(InjectionFactory.Create<NonConnectablesImporter>());
            // Created after BindContext so that its injected properties (item manager, camera,
            // view root, item factory, injection factory) can be filled from the bindings.
            LayoutManager = InjectionFactory.Create<LayoutManager>();
        }

        public void Reimport()
        {
            PreviewRoot.ErrorLogScrollRect.gameObject.SetActive(false);
            // Cleared so that the panel shows only this run's errors.
            errorLogReport = string.Empty;
            importer.ForEach(imp =>
            {
                imp.Reimport();
                // Numbering restarts for each importer: two errors from the first and one from the
                // second give "1- a", "2- b", "1- c".
                LogError(imp.GetErrors());
            });
            if (!errorLogReport.IsNullOrEmpty())
            {
                PreviewRoot.ErrorLogScrollRect.gameObject.SetActive(true);
                PreviewRoot.ErrorLogText.text = errorLogReport;
            }

            PreviewRoot.ContextMenu.Hide();
            // Layouts are reloaded only after every importer has finished.
            LayoutManager.Reimport();
        }

        private void LogError(List<string> errorsList)
        {
            for (int i = 0; i < errorsList.Count; i++)
            {
                errorLogReport += $"{i + 1}- {errorsList[i]}\n";
            }
        }

        public void ExportLayout()
        {
            LayoutManager.ExportLayout();
        }
    }

    public class IsoItemPreviewRoot : MonoBehaviour
    {
        public GameObject IsoItemContainer;
        public TouchInteractionReceiver TouchInteractionReceiver;
        public Camera UICamera;
        public IsoToolContextMenu ContextMenu;
        public Action<int> ChangeLevelAction;
        public Action DuplicateItemAction;
        public Transform LayoutContentHolder;
        public LayoutFileButton LayoutItemPrefab;
        public UnityEngine.UI.InputField FileName;
        public DefaultIsoItem DefaultIsoItem;
        public UnityEngine.UI.ScrollRect LayoutScrollView;
        public UnityEngine.UI.ScrollRect ErrorLogScrollRect;
        public TMPro.TextMeshProUGUI ErrorLogText;

        private void Update()
        {
            // Up and Space both raise the level by one and Down lowers it. The else-if chain
            // handles at most one of these keys per frame, in this order.
            if (Input.GetKeyDown(KeyCode.UpArrow)) { ChangeLevelAction.Invoke(1); }
            else if (Input.GetKeyDown(KeyCode.DownArrow)) { ChangeLevelAction.Invoke(-1); }
            else if (Input.GetKeyDown(KeyCode.Space)) { ChangeLevelAction.Invoke(1); }
            else if (Input.GetKeyDown(KeyCode.D)) { DuplicateItemAction.Invoke(); }
        }
    }

    public class IsoToolContextMenu : MonoBehaviour
    {
        public UnityEngine.UI.Button DupplicateButton;
        public UnityEngine.UI.Button DeleteButton;
        public Action OnDupplicate;
        public Action OnDelete;

        private void Awake()
        {
            // The lambdas read the action fields at click time, so OnDupplicate and OnDelete may
            // be assigned after Awake.
            DupplicateButton.onClick.AddListener(() => OnDupplicate());
            DeleteButton.onClick.AddListener(() => OnDelete());
        }

        public void ShowAtPosition(Vector2 objPosition)
        {
            (transform as RectTransform).anchoredPosition = objPosition;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
