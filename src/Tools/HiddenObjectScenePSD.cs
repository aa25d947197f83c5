/*
 * Turns a parsed PSD layer graph into a hidden-object scene: one background plus layer groups
 * sorted into clues, blockers and items. The constructor parses at once and then reports collected
 * errors, so a group with duplicate components throws before the object can be used. Parsing
 * relies on traversal order: a group must come before its child layers, because each child
 * attaches to the most recent group. Export writes the group PNGs, then the background, and checks
 * errors again. ExportLocalisationMetadata writes items.json plus each item layer image.
 */
using PsdParser;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Tools
{
    public class HiddenObjectScenePSD : ScenePSD
    {
        /// <summary>
        /// Remains null when no layer passes IsBackground.
        /// </summary>
        public ScenePSDLayer Background;
        /// <summary>
        /// Each list holds groups in traversal order.
        /// </summary>
        public List<ScenePSDLayerGroup> Clues = new List<ScenePSDLayerGroup>();
        public List<ScenePSDLayerGroup> Items = new List<ScenePSDLayerGroup>();
        public List<ScenePSDLayerGroup> Blockers = new List<ScenePSDLayerGroup>();

        public HiddenObjectScenePSD(PSD psd, PSDGraphNode graph) : base(psd, graph)
        {
            ParseLayers();
            TryReportErrors();
        }

        public override void Export(string targetDirectory)
        {
            Export(Clues, targetDirectory);
            Export(Items, targetDirectory);
            Export(Blockers, targetDirectory);
            ExportBackground(Background, targetDirectory);
            TryReportErrors();
        }

        public void ExportLocalisationMetadata(string targetDirectory)
        {
            ExportMetadata(targetDirectory);
            ExportItemComponents(targetDirectory, Items);
            ExportItemComponents(targetDirectory, Clues);
        }

        private void ParseLayers()
        {
            // Holds the most recent group; later non-root layers attach to it until the next group
            // starts.
            ScenePSDLayerGroup currentInteractable = null;
            foreach (var node in graph.GetUnignored())
            {
                if (node == graph) continue; // ignore dummy scene root node
                var layer = node.Layer;
                // This is the layer's position in the PSD's flat layer array, and it is stored as
                // the component's Depth.
                var layerIndex = System.Array.IndexOf(psd.layerInfo.layers, layer);

                // Groups are classified by name prefix: clue is tested first, then blocker, and
                // anything else is an item.
                if (layer.IsLayerGroup())
                {
                    currentInteractable = CreateInteractable(layer);
                    if (layer.IsClue())
                    {
                        Clues.Add(currentInteractable);
                    }
                    else if (layer.IsBlocker())
                    {
                        Blockers.Add(currentInteractable);
                    }
                    else
                    {
                        Items.Add(currentInteractable);
                    }
                }
                else if (layer.IsBackground())
                {
                    // The background test comes before the parent check, so a background-named
                    // layer is taken wherever it sits; if several match, the last one wins.
                    Background = CreateBackground(string.Empty, layer, layerIndex);
                }
                else if (!node.Parent.IsRoot)
                {
                    // Names other than cover, item, cast, hit or origin are dropped here without
                    // an error.
                    CreateInteractableComponent(layer, layerIndex, currentInteractable);
                }
                else if (!layer.IsThumbnail())
                {
                    // Any ungrouped root layer that is neither a background nor a thumbnail aborts
                    // parsing.
                    throw new HiddenObjectScenePSDException(
                        $"{psd.fileName} : Found invalid root layer named {node.Name}. Please ignore layers with '//'");
                }
            }
        }
        
        private void Export(List<ScenePSDLayerGroup> interactables, string targetDirectory)
        {
            foreach (var interactable in interactables)
            {
                interactable.ExportPNGs(targetDirectory);
            }
        }

        /// <summary>
        /// Maps each item and clue group name to its item layer rectangle; Dictionary.Add throws if
        /// two groups share a name.
        /// </summary>
        private void ExportMetadata(string targetDirectory)
        {
            var itemNameToRect = new Dictionary<string, PSDRect>();
             foreach (var interactable in Items)
             {
                itemNameToRect.Add(interactable.Name, interactable.Item.Layer.area);
             }

            foreach (var interactable in Clues)
            {
                itemNameToRect.Add(interactable.Name, interactable.Item.Layer.area);
            }
            var json = JsonConvert.SerializeObject(itemNameToRect);
            var path = Paths.Combine(targetDirectory, "items.json");
            // Uses File.WriteAllText directly, so targetDirectory must already exist.
            File.WriteAllText(path, json);
        }

        private void ExportItemComponents(string targetDirectory, List<ScenePSDLayerGroup> groups)
        {
            foreach (var interactable in groups)
            {
                // Only the item layer is written, named as group name, underscore, layer name.
                interactable.ExportPNG(interactable.Item, targetDirectory);
            }
        }
    }

    public class HiddenObjectScenePSDException : System.Exception
    {
        public HiddenObjectScenePSDException(string message) : base(message)
        {
        }
    }
}
