// Stand-in for Unity's UnityEngine.LayerMask: a bit mask over the 32 layers; layer names are the built-in ones,
// and a layer the game names that is not built in gets the next free user layer (as the project settings would define it).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly Dictionary<string, int> Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };

        private int mask;

        public int value { get { return mask; } set { mask = value; } }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (Layers)
            {
                if (!Layers.TryGetValue(layerName, out var layer))
                {
                    layer = 8 + Layers.Count - 5;
                    if (layer > 31) return -1;
                    Layers[layerName] = layer;
                }
                return layer;
            }
        }

        public static implicit operator int(LayerMask mask) { return mask.mask; }
        public static implicit operator LayerMask(int value) { return new LayerMask { mask = value }; }
    }
}
