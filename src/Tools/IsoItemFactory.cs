// The iso-item layout tool's item factory: the importers register each imported type with its sprites; CreateItem
// makes a new item of a registered type with its own view.
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Island;

namespace Alsanor.Adv5.Tools
{
    public class IsoItemFactory
    {
        private readonly Dictionary<string, IsoItemController> prototypes = new Dictionary<string, IsoItemController>();

        public void Register(string type, List<Sprite> sprites, bool isConnectable)
        {
            prototypes[type] = new IsoItemController { Type = type, Sprites = sprites, IsConnectable = isConnectable };
        }

        public bool HasItem(string type)
        {
            return prototypes.ContainsKey(type);
        }

        public IsoItemController CreateItem(string type)
        {
            var prototype = prototypes[type];
            var view = new GameObject(type).AddComponent<IsoItemView>();
            view.GroundTiles = new List<SpriteRenderer>();
            view.Item = new GameObject("Item").AddComponent<SpriteRenderer>();
            view.Item.transform.SetParent(view.transform, false);
            return new IsoItemController
            {
                view = view,
                Type = type,
                Sprites = prototype.Sprites,
                IsConnectable = prototype.IsConnectable
            };
        }
    }
}
