/*
 * Abstract base for a scene built from a parsed PSD and its layer graph, giving subclasses the
 * canvas size, background export and helpers that turn layers into interactable groups.
 * CreateInteractableComponent puts a layer into the slot its name selects. When that slot is
 * already filled, it records an error and still replaces the slot with the newer layer. Errors
 * collect in sceneErrors until TryReportErrors logs them as one numbered report and throws, so
 * subclasses call it after parsing or exporting.
 */
using System.Collections.Generic;
using System.Text;
using PsdParser;
using UnityEngine;

namespace Alsanor.Adv5.Tools
{
    public abstract class ScenePSD
    {
        protected PSD psd;
        protected PSDGraphNode graph;
        /// <summary>
        /// Nothing removes entries after construction, so once an error is recorded, every later
        /// TryReportErrors call throws.
        /// </summary>
        private readonly List<string> sceneErrors = new List<string>();

        public ScenePSD(PSD psd, PSDGraphNode graph)
        {
            this.psd = psd;
            this.graph = graph;
            sceneErrors.Clear();
        }

        public int Width()
        {
            // The size comes from the PSD header, i.e. the canvas, not from any layer.
            return psd.headerInfo.width;
        }

        public int Height()
        {
            return psd.headerInfo.height;
        }

        public PSDGraphNode GetGraph()
        {
            return graph;
        }

        public abstract void Export(string targetDirectory);

        protected void ExportBackground(ScenePSDLayer background, string targetDirectory)
        {
            // The file name is the layer's composed Name plus '.png'; a background made with an
            // empty parent gets just its layer name.
            string name = $"{background.Name }.png";
            var fullPath = Paths.Combine(targetDirectory, name);
            background.Layer.ExportPNG(fullPath);
        }

        protected ScenePSDLayerGroup CreateInteractable(PSDLayer layer)
        {
            return new ScenePSDLayerGroup (layer.name);
        }

        protected ScenePSDLayer CreateBackground(string parentName, PSDLayer layer, int layerIndex)
        {
            return new ScenePSDLayer (parentName, layer, layerIndex);
        }

        /// <summary>
        /// Tests run in the order cover, item, cast, hit, origin; a layer that matches none is
        /// ignored without an error.
        /// </summary>
        protected void CreateInteractableComponent(PSDLayer layer, int layerIndex, ScenePSDLayerGroup interactable)
        {
            if (layer.IsCover())
            {
                if (interactable.Cover != null)
                {
                    // The color tags are Unity rich-text markup that highlights the names in the
                    // console.
                    var error = $"Multiple <color=yellow>'cover'</color> layers found in interactable <color=yellow>'{interactable.Name}'</color>.";
                    sceneErrors.Add(error);
                }
                // Assigned even after the duplicate error, so the last layer with this name wins.
                interactable.Cover = new ScenePSDLayer (interactable.Name, layer, layerIndex);
            }
            else if (layer.IsItem())
            {
                if (interactable.Item != null)
                {
                    var error = $"Multiple layers <color=yellow>'item'</color> found in interactable <color=yellow>'{interactable.Name}'</color>.";
                    sceneErrors.Add(error);
                }
                interactable.Item = new ScenePSDLayer (interactable.Name, layer, layerIndex);
            }
            else if (layer.IsCast())
            {
                if (interactable.Cast != null)
                {
                    var error = $"Multiple <color=yellow>'cast'</color> layers found in interactable <color=yellow>'{interactable.Name}'</color>.";
                    sceneErrors.Add(error);
                }
                interactable.Cast = new ScenePSDLayer (interactable.Name, layer, layerIndex);
            }
           
            else if (layer.IsHit())
            {
                if (interactable.Hit != null)
                {
                    var error = $"Multiple <color=yellow>'hit'</color> layers found in interactable <color=yellow>'{interactable.Name}'</color>.";
                    sceneErrors.Add(error);
                }
                interactable.Hit = new ScenePSDLayer (interactable.Name, layer, layerIndex);
            }
           
            else if (layer.IsItemOrigin())
            {
                if (interactable.Origin != null)
                {
                    var error = $"Multiple <color=yellow>'origin'</color> layers found in interactable <color=yellow>'{interactable.Name}'</color>.";
                    sceneErrors.Add(error);
                }
                interactable.Origin = new ScenePSDLayer (interactable.Name, layer, layerIndex);
            }
        }
        
        protected void TryReportErrors()
        {
            if (AnyErrors())
            {
                StringBuilder report = new StringBuilder();

                

                // Produces a header such as "Scene 'x' ->Total Errors: 2", followed by lines
                // numbered from 1, all logged as one error before the exception.
                report.AppendLine($"Scene '{psd.fileName}' ->Total Errors: {sceneErrors.Count}");
                for(int i=0; i<sceneErrors.Count; i++)
                {
                    report.AppendLine($"{i+1}- {sceneErrors[i]}");
                }
                Debug.LogError(report.ToString());
                throw new System.Exception("Scene Error(s) found, please check console for more details."); 
            }
        }

        private bool AnyErrors()
        {
            return sceneErrors.Count > 0;
        }
    }
}
