/*
 * Wraps a PSD layer with its array index as Depth and a name prefixed by its parent's name.
 */
using PsdParser;

namespace Alsanor.Adv5.Tools
{
    public class ScenePSDLayer
    {
        public ScenePSDLayer(string parentName, PSDLayer layer, int depth)
        {
            Layer = layer;
            Depth = depth;
            // E.g. parent 'key' and layer 'item' give 'key_item'; a null or empty parent gives
            // just 'item'.
            Name = $"{parentName}{( !string.IsNullOrEmpty(parentName) ? "_" : string.Empty )}{layer.name}";
        }

        public PSDLayer Layer { get; private set; }
        public int Depth { get; private set; }
        public string Name { get; private set; }

        public PSDRect Area()
        {
            return Layer.area;
        }
    } 
}
