/*
 * Caches view configs loaded from asset bundles in a two-level map, keyed by item id and then by
 * level. Sprite, collider, shadow, animation and shop-image lookups all read from this map. Most
 * lookups check Contains first; when that fails they return null, an empty array, or a fallback
 * sprite picked by item size from the list passed to Init. Init must therefore run before any
 * lookup that can fall back. Connectable items pick one of their connectable sprites from a
 * bitmask of connected neighbours, read through the injected grid map and selected item provider.
 */
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Core;
using NLog;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class IsoItemSpriteRegistry
    {
        private readonly Log Log = Log.Logger<IsoItemSpriteRegistry>();
        /// <summary>
        /// Names of bundles already registered. A bundle whose name is already known is skipped
        /// entirely.
        /// </summary>
        private  readonly  HashSet<string> loadedAssetBundleNames = new HashSet<string>();
        /// <summary>
        /// Maps id to level to config. A later registration with the same id and level overwrites
        /// the earlier config.
        /// </summary>
        private readonly Dictionary<string, Dictionary<int, IsoItemViewConfig>> viewConfigs = new Dictionary<string, Dictionary<int, IsoItemViewConfig>>();

        [Inject]
        public GridMap GridMap { private get; set; }

        [Inject]
        public SelectedIsoItemProvider SelectedIsoItemProvider { private get; set; }

        private List<Sprite> fallbackSprites;

        public void Init(List<Sprite> fallbackSprites)
        {
            this.fallbackSprites = fallbackSprites;
        }

        public void Register(AssetBundle bundle)
        {
            if (loadedAssetBundleNames.Contains(bundle.name)) return; //Old bundle is still in the apple memory

            var configs = bundle.LoadAllAssets<IsoItemViewConfig>();
            foreach (var viewConfig in configs)
            {
                var isoItemConfigs = GetOrCreateConfig(viewConfig.Id);
                isoItemConfigs[viewConfig.Level] = viewConfig;

                // Needed because GetOrCreateConfig returns a new dictionary without storing it.
                // Reassigning an existing one changes nothing.
                viewConfigs[viewConfig.Id] = isoItemConfigs;
            }

            loadedAssetBundleNames.Add(bundle.name);
        }

        /// <summary>
        /// Returns the stored level map for the id, or a fresh one that is not stored.
        /// </summary>
        private Dictionary<int, IsoItemViewConfig> GetOrCreateConfig(string id)
        {
            Dictionary<int, IsoItemViewConfig> config;
            if (!viewConfigs.TryGetValue(id, out config))
                config = new Dictionary<int, IsoItemViewConfig>();

            return config;
        }

        public Sprite GetGroundTile(IsoItemState isoItem)
        {
            var isoItemId = isoItem.GroundTileConfig.Id;

            // Ground tiles always use the level 1 config of the ground tile id, and get null when
            // that config is not registered.
            return Contains(isoItemId, 1) ? viewConfigs[isoItemId][1].Item : null;
        }

        public Sprite GetSprite(IsoItemState isoItem, bool useBaseConnectableSprite = false)
        {
            var level = isoItem.AssetBundleLevel();
            return GetSprite(isoItem, useBaseConnectableSprite, level);
        }

        public Sprite GetNonConnectableSprite(string isoItemId, int level, int size = 1)
        {
            if(Contains(isoItemId, level))
                return viewConfigs[isoItemId][level].Item;

            // The fallback index grows with size but is clamped to the last fallback. For example,
            // size 3 with two fallbacks gives min(2, 1) = 1, and size 1 gives 0.
            var spriteIndex = Mathf.Min(size - 1, fallbackSprites.Count - 1);
            return fallbackSprites[spriteIndex];
        }

        public Sprite GetNextLevelSprite(IsoItemState isoItem)
        {
            var level = isoItem.NextAssetBundleLevel();
            return GetSprite(isoItem, false, level);
        }

        public bool ContainsNextLevelAnimationFrame(IsoItemState isoItem)
        {
            var level = isoItem.NextAssetBundleLevel();
            // True only when the next level is registered and has at least one animation frame.
            // GetNextLevelAnimationFrame checks this before reading frame 0.
            return Contains(isoItem.Id, level) && viewConfigs[isoItem.Id][level].Animations.Length > 0;
        }

        public Sprite GetNextLevelAnimationFrame(IsoItemState isoItem)
        {
            if (ContainsNextLevelAnimationFrame(isoItem))
            {
                var level = isoItem.NextAssetBundleLevel();
                return viewConfigs[isoItem.Id][level].Animations[0];
            }

            return null;
        }

        public Sprite TryGetShopImage(IsoItemConfig isoItem)
        {
            if (Contains(isoItem.Id, 1))
            {
                var viewConfig = viewConfigs[isoItem.Id][1];

                // The dedicated shop sprite comes first. Next is the first connectable sprite, for
                // connectable items with a non-empty array. The plain item sprite is last. The
                // Sprite tests use Unity's object truth check.
                if (viewConfig.Shop) return viewConfig.Shop;
                if (isoItem.Behaviour.IsConnectable && viewConfig.Connectables != null && viewConfig.Connectables.Length > 0)
                    return viewConfig.Connectables[0];
                return viewConfig.Item;
            }

            return null;
        }

        public Sprite GetShopImage(IsoItemConfig isoItem)
        {
            var image = TryGetShopImage(isoItem); 

            if(image)
                return image;

            // Shop images are always looked up at level 1, hence the fixed level in the warning.
            // The fallback size comes from the config passed in.
            Log.Warn("No sprite found for: {0}, level {1}. Falling back to default asset.", isoItem.Id, 1);
            var spriteIndex = Mathf.Min(isoItem.Size - 1, fallbackSprites.Count - 1);
            return fallbackSprites[spriteIndex];
        }

        public Collider2D GetCollider(IsoItemState isoItem)
        {
            var level = isoItem.AssetBundleLevel();
            return Contains(isoItem.Id, level) ? viewConfigs[isoItem.Id][level].Hit : null;
        }

        public Sprite[] GetAnimationFrames(IsoItemState isoItem)
        {
            var level = isoItem.AssetBundleLevel();
            // A missing config yields an empty array instead of null, matching the empty frame
            // array IsoItemViewController.Init passes by default.
            return Contains(isoItem.Id, level) ? viewConfigs[isoItem.Id][level].Animations : new Sprite[0];
        }

        public Sprite GetShadowSprite(IsoItemState isoItem)
        {
            var level = isoItem.AssetBundleLevel();
            // Connectable items never get a shadow. Null is returned for them and when the level
            // is not registered.
            if (Contains(isoItem.Id, level) && !isoItem.Config.Behaviour.IsConnectable)
            {
                return viewConfigs[isoItem.Id][level].Shadow;
            }
            return null;
        }

        private Sprite GetSprite(IsoItemState isoItem, bool useBaseConnectableSprite, int level)
        {
            if(Contains(isoItem.Id, level))
            {
                if (isoItem.Config != null && isoItem.Config.Behaviour.IsConnectable)
                {
                    // useBaseConnectableSprite forces index 0, the sprite with no connected
                    // neighbours. Otherwise the index comes from the neighbour bitmask.
                    var connectableIndex = useBaseConnectableSprite ? 0 : GetConnectableIndex(isoItem);
                    return viewConfigs[isoItem.Id][level].Connectables[connectableIndex];
                }

                return viewConfigs[isoItem.Id][level].Item;
            }

            Log.Warn("No sprite found for: {0}, level {1}. Falling back to default asset.", isoItem.Id, level);
            var spriteIndex = Mathf.Min(isoItem.Config.Size - 1, fallbackSprites.Count - 1);
            return fallbackSprites[spriteIndex];
        }

        private bool Contains(string isoItemId, int isoItemLevel)
        {
            // Both keys must exist. The lookups call this before indexing, so the dictionaries do
            // not throw on a missing id or level there.
            return viewConfigs.ContainsKey(isoItemId) && viewConfigs[isoItemId].ContainsKey(isoItemLevel);
        }

        /// <summary>
        /// Builds a 4-bit mask with one bit per diagonal neighbour: north-west 1, north-east 2,
        /// south-east 4, south-west 8. Neighbours at north-east and south-west give 2 + 8 = 10, so
        /// the index into Connectables ranges from 0 to 15. The selected item is passed to each
        /// neighbour check.
        /// </summary>
        private int GetConnectableIndex(IsoItemState isoItem)
        {
            var selectedIso = SelectedIsoItemProvider.SelectedIsoItem;
            var origin = isoItem.Origin;

            var connectableIndex = 0;
            if (GridMap.HasConnectedNeighbourAt(isoItem, origin + IntVector.NorthWest, selectedIso))
            {
                connectableIndex += 1;
            }

            if (GridMap.HasConnectedNeighbourAt(isoItem, origin + IntVector.NorthEast, selectedIso))
            {
                connectableIndex += 2;
            }

            if (GridMap.HasConnectedNeighbourAt(isoItem, origin + IntVector.SouthEast, selectedIso))
            {
                connectableIndex += 4;
            }

            if (GridMap.HasConnectedNeighbourAt(isoItem, origin + IntVector.SouthWest, selectedIso))
            {
                connectableIndex += 8;
            }

            return connectableIndex;
        }
    }
}
