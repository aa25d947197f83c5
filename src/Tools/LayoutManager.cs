/*
 * Manages saved layout JSON files under "jj-iso-tool/layouts" inside Application.dataPath.
 * Reimport reads every file, stores the raw text and the parsed items under the file name without
 * its extension, adds a list button for each file and shows the last loaded layout again. Loading
 * a layout clears the current items. It then builds each item through the factory, or as a
 * placeholder when the id is unknown, registers it with IsoItemManager, and finally updates
 * neighbours across the connectable items. ExportLayout does the reverse: it serializes every
 * registered item, writes a file and calls Reimport.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Tools
{
    public class LayoutManager
    {
        #region Injections
        [Inject]
        public IsoItemManager IsoItemManager { get; set; }
        [Inject]
        public Camera Camera { get; set; }
        [Inject]
        public IsoItemPreviewRoot View { get; set; }

        [Inject]
        public IsoItemFactory IsoItemFactory { get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { get; set; }
        #endregion

        #region Public Components
        public Dictionary<string, IsoLayout> Layouts = new Dictionary<string, IsoLayout>();
        public Dictionary<string, List<IsoLayoutData>> IsoLayoutData = new Dictionary<string, List<IsoLayoutData>>();
        #endregion

        #region Private Components
        /// <summary>
        /// Static, so all instances share it. It numbers only the generated names used when no file
        /// name was typed.
        /// </summary>
        private static int counter;
        private const string LayoutDirectory = "layouts";
        /// <summary>
        /// Lets Reimport show the same layout again after reloading the files, for example right
        /// after an export.
        /// </summary>
        private string lastLayoutLoaded;
        /// <summary>
        /// Collects the connectables built during one layout load, and is cleared at the start of
        /// each load.
        /// </summary>
        private readonly List<IsoItemController> connectableItems = new List<IsoItemController>();
        #endregion

        #region Public Methods
        public void Reimport()
        {
            // Both maps are emptied first, so entries for deleted files do not remain and Add does
            // not throw for files still on disk.
            Layouts.Clear();
            IsoLayoutData.Clear();
            View.LayoutContentHolder.RemoveChildren();
            if (!Directory.Exists(SourceDirectory()))
            {
                Directory.CreateDirectory(SourceDirectory());
            }

            var fileEntries = Directory.GetFiles(SourceDirectory(), "*.json");
            if (fileEntries.Length == 0)
            {
                // With no files, the list's parent object is hidden, and the early return skips
                // showing the last layout again.
                View.LayoutScrollView.gameObject.transform.parent.gameObject.SetActive(false);
                return;
            }
            View.LayoutScrollView.gameObject.transform.parent.gameObject.SetActive(true);

            foreach (var fileName in fileEntries)
            {
                using (var streamReader = new StreamReader(fileName))
                {
                    var layout = new IsoLayout
                    {
                        FileName = Path.GetFileName(fileName).Remove(Path.GetFileName(fileName).LastIndexOf('.')),
                        FilePath = fileName,
                        JsonData = streamReader.ReadToEnd()
                    };
                    Layouts.Add(layout.FileName, layout);
                    var loItem = UnityEngine.Object.Instantiate(View.LayoutItemPrefab);
                    loItem.LayoutFileName.text = layout.FileName;
                    loItem.name = layout.FileName;
                    loItem.transform.SetParent(View.LayoutContentHolder);
                    // The loop variable is declared per iteration, so each button's lambda deletes
                    // its own file.
                    loItem.DeleteButton.onClick.AddListener(() => DeleteLayoutFile(layout.FileName, layout.FilePath));

                    // Parsed right away, so a malformed file fails here during Reimport rather
                    // than on click.
                    DeserializeLayoutData(layout.FileName);
                    loItem.LayoutButton.onClick.AddListener(() => OnLayoutButtonClicked(layout.FileName));
                    loItem.transform.localPosition = Vector3.zero;
                    loItem.transform.localScale = Vector3.one;
                }
            }

            // The layout is shown again only if its file still exists after the reload.
            if (!string.IsNullOrEmpty(lastLayoutLoaded) && IsoLayoutData.ContainsKey(lastLayoutLoaded))
            {
                OnLayoutButtonClicked(lastLayoutLoaded);
            }
        }

        private void DeleteLayoutFile(string fileName, string path)
        {
            File.Delete(path);
            // The button is found by the object name set when it was built. The in-memory entries
            // stay until the next Reimport.
            UnityEngine.Object.DestroyObject(View.LayoutContentHolder.Find(fileName).gameObject);
        }

        public void ExportLayout()
        {
            // Every registered item becomes one record, including placeholders built for unknown
            // ids.
            var dataList = IsoItemManager.RegisteredItems.Select(isoItemController => new IsoLayoutData
            {
                Level = isoItemController.GetItemLevel(),
                GridSize = isoItemController.IsoSize,
                ItemId = isoItemController.Type,
                Position = isoItemController.IsoOrigin,
                IsConnectable = isoItemController.IsConnectable,
            }).ToList();

            var json = JSON.Serialize(dataList, false, 1, ' ');
            // A typed name gives "<name>.json", and File.Create overwrites any existing file of
            // that name. Otherwise the name is "layout <counter>-<UTC file time>.json".
            var fileName = !string.IsNullOrEmpty(View.FileName.text)
                ? $"{View.FileName.text}.json"
                : $"layout {counter++}-{DateTime.UtcNow.ToFileTime()}.json";
            var path = Path.Combine(SourceDirectory(), fileName);

            using (var fs = File.Create(path))
            {
                using (var streamWriter = new StreamWriter(fs))
                {
                    streamWriter.Write(json.ToCharArray());
                }

                // The StreamWriter has already been disposed, which closes the file stream, so
                // Reimport can read the new file.
                View.FileName.text = string.Empty;
                Reimport();
            }
        }

        #endregion

        #region PrivateMethods

        private void DeserializeLayoutData(string layoutName)
        {
            var jsonCollection = JSON.Deserialize(Layouts[layoutName].JsonData).AsCollection();
            var layoutDatas = new List<IsoLayoutData>();
            foreach (var item in jsonCollection)
            {
                var isoLayoutData = new IsoLayoutData();
                // Keys are read by the same names the IsoLayoutData fields serialize under.
                isoLayoutData.Position = new IntVector((int) item["x"], (int) item["y"]);
                isoLayoutData.ItemId = item["id"].AsString();
                isoLayoutData.GridSize = item["size"].AsInt();
                isoLayoutData.Level = item["level"].AsInt();
                isoLayoutData.IsConnectable = item["connectable"].AsBoolean();
                layoutDatas.Add(isoLayoutData);
            }

            // Add throws on a repeated name, and Reimport clears this map before filling it.
            IsoLayoutData.Add(layoutName, layoutDatas);
        }

        private void OnLayoutButtonClicked(string layoutName)
        {
            View.ContextMenu.Hide();
            // The scene objects, the registered controllers and the connectable list are all
            // cleared, so nothing from the previous layout remains.
            View.IsoItemContainer.transform.RemoveChildren();
            IsoItemManager.ClearAllItems();
            connectableItems.Clear();
            foreach (var layoutData in IsoLayoutData[layoutName])
            {
                IsoItemController isoItem;
                // Ids the factory does not know get a labelled placeholder instead.
                if (IsoItemFactory.HasItem(layoutData.ItemId))
                {
                    isoItem = IsoItemFactory.CreateItem(layoutData.ItemId);
                    SetIsoItemVeiwData(layoutData, isoItem);
                }
                else
                {
                    isoItem = CreateDefaultItem(layoutData);
                }

                // The sort order is computed from the item's origin cell and size.
                isoItem.UpdateSorting(Grid.SortingOrder(isoItem.IsoOrigin, isoItem.IsoSize));
            }

            // Neighbours are updated once, after all items exist, so each connectable sees its
            // full surroundings. Placeholders are never added to this list, even when flagged
            // connectable.
            if (connectableItems.Count > 0)
                InjectionFactory.Create<UpdateNeighbours>(connectableItems).Execute();
            // Set only after the load finishes.
            lastLayoutLoaded = layoutName;
        }

        private void SetIsoItemVeiwData(IsoLayoutData isoLayoutData, IsoItemController isoItem)
        {
            isoItem.view.transform.SetParent(View.IsoItemContainer.transform);
            var worldPosition = Grid.GridToWorldPosition(isoLayoutData.Position);
            isoItem.view.transform.position = worldPosition;
            isoItem.IsoOrigin = new IntVector(isoLayoutData.Position.X, isoLayoutData.Position.Y);
            // The origin is set before Init, and the stored level is applied afterwards.
            isoItem.Init();
            isoItem.LoopUpgradeLevels(isoLayoutData.Level);
            // Connectables are listed here so that OnLayoutButtonClicked can update their
            // neighbours.
            IsoItemManager.Register(isoItem);
            if (isoItem.IsConnectable)
                connectableItems.Add(isoItem);
        }

        private IsoItemController CreateDefaultItem(IsoLayoutData data)
        {
            var defaultItem = UnityEngine.Object.Instantiate(View.DefaultIsoItem);
            defaultItem.transform.SetParent(View.IsoItemContainer.transform);
            defaultItem.transform.position = Grid.GridToWorldPosition(data.Position);
            var controller = new IsoItemController {view = defaultItem.View};
            controller.IsConnectable = data.IsConnectable;
            controller.IsoOrigin = data.Position;
            controller.view.gameObject.name = data.ItemId;
            controller.Type = data.ItemId;
            SetupGroundTiles(controller.IsoOrigin, defaultItem.View, data.GridSize, defaultItem.GroundTile, defaultItem.TileContainer);
            // Levels are stored from zero and shown from one: stored level 0 reads "Level 1".
            defaultItem.Label.text = $"{data.ItemId} - Level {data.Level + 1}";
            IsoItemManager.Register(controller);
            return controller;
        }

        private void SetupGroundTiles(IntVector position, IsoItemView view, int size, GameObject groundSprite, Transform container)
        {
            var tileContainer = new List<GameObject>();
            // One tile per cell of the size-by-size footprint, each tinted semi-transparent red.
            for (int i = 0; i < size * size; i++)
            {
                var go = GameObject.Instantiate(groundSprite);
                var sprite = go.GetComponentInChildren<SpriteRenderer>();
                go.name = "GroundTile";
                sprite.color = new Color(1f, 0, 0, 0.5f);
                go.transform.SetParent(container);
                view.GroundTiles.Add(sprite);
                tileContainer.Add(go);
            }

            PositionGroundTiles(tileContainer, position, size);
        }

        private void PositionGroundTiles(IEnumerable<GameObject> tileContainer, IntVector position, int size)
        {
            int currentX = 0;
            int currentY = 0;
            foreach (var childTile in tileContainer)
            {
                var groundPos = new IntVector(position.X + currentX, position.Y + currentY);
                childTile.transform.position = Grid.GridToWorldPosition(groundPos);
                // Fills row by row: size 2 at origin (5,3) places tiles at (5,3), (6,3), (5,4),
                // (6,4).
                if (++currentX < size) continue;
                currentX = 0;
                currentY++;
            }
        }

        private string SourceDirectory()
        {
            var path = System.IO.Path.Combine("jj-iso-tool", LayoutDirectory);
            return System.IO.Path.Combine(Application.dataPath, path);
        }
        #endregion
    }
}
