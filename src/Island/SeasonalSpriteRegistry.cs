/*
 * Collects sprites from asset bundles into one lookup by sprite name, which the seasonal views
 * query with the constant keys. Each bundle name is registered at most once. A sprite whose name
 * is already present is replaced by the newer one, and the overwrite is logged. Lookups of unknown
 * names log an error and return null.
 */
using System.Collections.Generic;
using NLog;
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class SeasonalSpriteRegistry
    {
        private readonly Log Log = Log.Logger<SeasonalSpriteRegistry>();

        public const string DecoEdge = "deco_edge";
        public const string SeasonalIconEmpty = "seasonal_icon_empty";
        public const string SeasonalIconFilled = "seasonal_icon_filled";
        public const string SeasonalIconShop = "seasonal_icon_shop";
        public const string SeasonalUIBackground = "seasonal_ui_background_sliced";
        public const string SeasonalUICenterpiece = "seasonal_ui_centerpiece";

        /// <summary>
        /// Bundle names already registered, used to skip a repeated Register call.
        /// </summary>
        private HashSet<string> loadedAssetBundleNames = new HashSet<string>();
        private Dictionary<string, Sprite> loadedSprites = new Dictionary<string, Sprite>();

        public void Register(AssetBundle bundle)
        {
            if (loadedAssetBundleNames.Contains(bundle.name))
            {
                return;
            }

            var sprites = bundle.LoadAllAssets<Sprite>();
            AddSprites(sprites);

            // A bundle is marked as registered only after its sprites have been added.
            loadedAssetBundleNames.Add(bundle.name);
        }

        /// <summary>
        /// Later bundles win on name clashes: if two bundles both hold deco_edge, GetSprite returns
        /// the one from the bundle registered second.
        /// </summary>
        private void AddSprites(Sprite[] sprites)
        {
            foreach (var sprite in sprites)
            {
                if (IsSpriteLoaded(sprite.name))
                {
                    Log.Info("Overwrite sprite '{0}'", sprite.name);
                    loadedSprites[sprite.name] = sprite;
                }
                else
                {
                    loadedSprites.Add(sprite.name, sprite);
                }
            }
        }

        public bool IsSpriteLoaded(string spriteName)
        {
            return loadedSprites.ContainsKey(spriteName);
        }

        public Sprite GetSprite(string spriteName)
        {
            Sprite sprite = null;
            if (!loadedSprites.TryGetValue(spriteName, out sprite))
            {
                Log.Error("Could not get sprite with name: " + spriteName);
            }

            return sprite;
        }
    }
}
