/*
 * Name tests for iso item layers: 'level'-prefixed layers, a group named 'connectable', and layers
 * whose whole name parses as an integer.
 */
using System;
using PsdParser;

namespace Alsanor.Adv5.Tools
{
    public static class PSDLayerIsoItemsExtensions
    {
        public static bool IsIsoItemLevel(this PSDLayer layer)
        {
            return layer.name.StartsWith("level");
        }

        public static bool IsConnectableGroup(this PSDLayer layer)
        {
            return layer.IsLayerGroup() && layer.name == "connectable";
        }

        public static bool IsConnectable(this PSDLayer layer)
        {
            var conNum = 0;
            // TryParse accepts a sign and surrounding whitespace, so ' -2' also counts.
            return int.TryParse(layer.name, out conNum);
        }


        public static int IsoItemLevel(this PSDLayer layer)
        {
            // Takes the text after 'level', e.g. 'level3' gives 3; a non-numeric remainder makes
            // int.Parse throw.
            var result = layer.name.Substring("level".Length, layer.name.Length - "level".Length);
            return int.Parse(result);
        }
    }
}
