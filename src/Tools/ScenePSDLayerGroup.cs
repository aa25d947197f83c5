/*
 * Holds one interactable's named component layers and writes them as PNG files named after each
 * layer.
 */
using PsdParser;

namespace Alsanor.Adv5.Tools
{
    public class ScenePSDLayerGroup
    {
        public ScenePSDLayerGroup(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public ScenePSDLayer Cover;
        public ScenePSDLayer Item;
        public ScenePSDLayer Cast;
        public ScenePSDLayer Hit;
        public ScenePSDLayer Origin;

        /// <summary>
        /// Origin is not exported here, and missing components are skipped by ExportPNG.
        /// </summary>
        public void ExportPNGs(string targetDirectory)
        {
            ExportPNG(Cover, targetDirectory);
            ExportPNG(Item, targetDirectory);
            ExportPNG(Cast, targetDirectory);
            ExportPNG(Hit, targetDirectory);
        }

        public void ExportPNG(ScenePSDLayer layer, string targetDirectory)
        {
            if (layer == null)
                return;
            
            // The output path is targetDirectory joined with the layer's Name plus '.png'.
            var name = $"{layer.Name}.png";
            var fullPath = Paths.Combine(targetDirectory, name);
            layer.Layer.ExportPNG(fullPath);
        }
    }
}
