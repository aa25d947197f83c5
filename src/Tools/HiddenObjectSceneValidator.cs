/*
 * Adds hidden-object rules to SceneValidator: exact counts of item groups, backgrounds and clues,
 * non-empty leaf layers, and size limits for the background layer and the whole canvas. Validate
 * runs the inherited name and group checks first, then these. The checks record messages through
 * CheckIfValid rather than stopping, so one run can report several failures. Blocker groups count
 * toward no total.
 */
using UnityEngine;

namespace Alsanor.Adv5.Tools
{
    public class HiddenObjectSceneValidator : SceneValidator
    {
        /// <summary>
        /// These are exact counts, not minimums, so 74 or 76 item groups both fail.
        /// </summary>
        private const int InteractablesCount = 75;
        private const int BackgroundCount = 1;
        private const int ClueCount = 2;        
        

        /// <summary>
        /// Maximum width and height in pixels, shared by the background-layer check and the canvas
        /// check.
        /// </summary>
        private readonly Vector2 CanvasSize = new Vector2(3584, 2048);

        public HiddenObjectSceneValidator() {}

        /// <summary>
        /// TryValidate ignores this return value and reads the error list itself.
        /// </summary>
        protected override bool Validate(ScenePSD psd)
        {
            var graph = psd.GetGraph();
            ValidateLayerNames(graph);
            ValidateInteractablesInScene(graph);
            ValidateLayerCount(graph);
            ValidateEmptyLayers(graph);
            ValidateBackgroundSize(graph);
            ValidateCanvasSize(psd);
            return !AnyErrors();
        }

        void ValidateLayerCount(PSDGraphNode graph)
        {
            int interactables = 0;
            int background = 0;
            int clues = 0;
            foreach (var node in graph)
            {
                // Enumeration yields the root node too, so it is skipped along with layers whose
                // names carry the ignore prefix.
                if (node == graph || node.Layer.IsIgnored()) continue;
                if (node.Layer.IsLayerGroup())
                {
                    if (node.Layer.IsClue())
                    {
                        clues++;
                    }
                    else if (node.Layer.IsBlocker())
                    {
                        //do not increment interactables
                    }
                    else
                    {
                        interactables++;
                    }
                }
                else if (node.Layer.IsBackground())
                {
                    background++;
                }
            }
            CheckIfValid(interactables == InteractablesCount, "Found {0} Hidden Objects and expected {1}", ValidationLevel.Error, interactables, InteractablesCount);
            CheckIfValid(background == BackgroundCount, "Found {0} Backgrounds and expected {1}", ValidationLevel.Error, background, BackgroundCount);
            CheckIfValid(clues == ClueCount, "Found {0} Clues and expected {1}", ValidationLevel.Error, clues, ClueCount);
        }

        void ValidateEmptyLayers(PSDGraphNode graph)
        {
            foreach (var node in graph)
            {
                if (node == graph || node.Layer.IsIgnored()) continue;
                if (node.Layer.IsLayerGroup() == false)
                {
                    // A zero width or height means the layer has no pixels; groups are exempt.
                    CheckIfValid(node.Layer.area.width != 0 && node.Layer.area.height != 0, "A layer is empty/has no pixels: [{0}:{1}]", ValidationLevel.Error, node.Parent.Name, node.Layer.name);
                }
            }
        }

        void ValidateBackgroundSize(PSDGraphNode graph)
        {
            // Only the child that FindChild returns is checked; if none is found, nothing is
            // reported.
            PSDGraphNode background = graph.FindChild(PSDConstants.BackgroundIdentifier);
            if (background != null)
            {
                var width = background.Layer.Width();
                var height = background.Layer.Height();
                CheckIfValid(width <= CanvasSize.x && height <= CanvasSize.y, "'{0}' layer is too big [ {1}, {2} ]! It should be no larger than [ {3}, {4} ]", ValidationLevel.Error, PSDConstants.BackgroundIdentifier, width, height, CanvasSize.x, CanvasSize.y);
            }
        }       

        void ValidateCanvasSize(ScenePSD psd)
        {
            var width = psd.Width();
            var height = psd.Height();
            // Checks the PSD header size, i.e. the canvas, against the same limit and reports in
            // the same message format.
            CheckIfValid(width <= CanvasSize.x && height <= CanvasSize.y, "'{0}' layer is too big [ {1}, {2} ]! It should be no larger than [ {3}, {4} ]", ValidationLevel.Error, PSDConstants.BackgroundIdentifier, width, height, CanvasSize.x, CanvasSize.y);
        }
    }
}
