/*
 * Base validator for scene PSDs that collects error and warning messages instead of stopping at
 * the first problem. TryValidate clears earlier results and the duplicate-name tally, runs the
 * overridable Validate, turns any exception into an error, logs a summary, and succeeds only when
 * no errors were recorded. Subclasses combine the protected checks: layer-name rules, and
 * per-group checks for uniqueness, required item and hit layers, allowed extra layers, and item,
 * cover and cast sizes. ValidationConstants supplies the regex tests for names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PsdParser;
using UnityEngine;

namespace Alsanor.Adv5.Tools
{
    public class SceneValidator
    {
        /// <summary>
        /// Each group needs exactly one item layer and one hit layer; having none or two both fail.
        /// </summary>
        private const int InteractableItemCount = 1;
        private const int InteractableHitCount = 1;

        private readonly List<string> validationErrors = new List<string>();
        private readonly List<string> validationWarnings = new List<string>();

        /// <summary>
        /// 300 percent lets a cover or cast be up to three times the item's width and height; going
        /// past that on either axis counts as too large.
        /// </summary>
        private float MaxCoverOrCastSizeAsPercent = 300.0f;
        /// <summary>
        /// 4225 square pixels; the item area must be strictly greater, so exactly 65 by 65 fails.
        /// </summary>
        private int MinItemAreaInPixels = 65 * 65;
        /// <summary>
        /// Counts how often each group name appears during one validation run; it is cleared at the
        /// start of every TryValidate.
        /// </summary>
        private Dictionary<string, int> interactablesInScene = new Dictionary<string, int>();

        public SceneValidator()
        {
        }

        public bool TryValidate(ScenePSD psd)
        {
            // Clearing first means each call reports only on this PSD, because the same instance
            // keeps its lists between calls.
            InitValidationResults();
            ResetUniqueInteractableCount();
            try
            {
                // The return value is ignored; success is judged from the error list below.
                Validate(psd);
            }
            catch (Exception e)
            {
                Debug.Log("Exception thrown during validation - " + e.Message);
                // An exception stops the remaining checks, but findings recorded before it are
                // kept, and this adds one more error.
                CheckIfValid(false, "Exception thrown during validation - {0}", ValidationLevel.Error, e.Message);
            }
            OutputValidationResults();
            return !AnyErrors();
        }

        /// <summary>
        /// The base version checks nothing, so a plain SceneValidator passes any PSD that raises no
        /// exception.
        /// </summary>
        protected virtual bool Validate(ScenePSD psd)
        {
            return !AnyErrors();
        }

        /// <summary>
        /// Errors come before warnings, and the list is newly built on each call.
        /// </summary>
        public IEnumerable<string> GetOutput()
        {
            List<string> combined = new List<string>();
            combined.AddRange(validationErrors);
            combined.AddRange(validationWarnings);
            return combined;
        }

        protected void InitValidationResults()
        {
            validationErrors.Clear();
            validationWarnings.Clear();
        }

        protected void ResetUniqueInteractableCount()
        {
            interactablesInScene.Clear();
        }

        /// <summary>
        /// Errors and warnings are logged as separate console messages, each under its own header;
        /// the 'success with warnings' note appears only when there are no errors.
        /// </summary>
        protected void OutputValidationResults()
        {
            if (validationErrors.Count > 0 || validationWarnings.Count > 0)
            {
                StringBuilder debugMessage = new StringBuilder();
                if (validationErrors.Count > 0)
                {
                    debugMessage.Append("VALIDATION FAILURE!");
                    foreach (var error in validationErrors)
                    {
                        debugMessage.AppendLine();
                        debugMessage.Append($"> {error}");
                    }
                    Debug.LogError(debugMessage.ToString());
                }
                if (validationWarnings.Count > 0)
                {
                    debugMessage = new StringBuilder();
                    debugMessage.Append("VALIDATION WARNINGS!");
                    foreach (var warn in validationWarnings)
                    {
                        debugMessage.AppendLine();
                        debugMessage.Append($"> {warn}");
                    }
                    Debug.LogWarning(debugMessage.ToString());
                    if (validationErrors.Count == 0)
                    {                        
                        Debug.Log("VALIDATION SUCCESS WITH WARNINGS!");
                    }
                }
            }
            else
            {
                Debug.Log("VALIDATION SUCCESS!");
            }
        }

        protected bool AnyErrors()
        {
            return validationErrors.Count > 0;
        }

        /// <summary>
        /// args fill the placeholders through string.Format, which throws if the message refers to
        /// an index past the end of args; an unrecognised level is recorded as an error.
        /// </summary>
        protected void CheckIfValid(bool valid, string message, ValidationLevel validationLevel, params object[] args)
        {
            if (!valid)
            {
                switch (validationLevel)
                {
                    case ValidationLevel.Warning:
                        validationWarnings.Add(string.Format(message, args));
                        break;

                    case ValidationLevel.Error:
                        validationErrors.Add(string.Format(message, args));
                        break;

                    default:
                        validationErrors.Add(string.Format(message, args));
                        break;

                }
            }
        }

        /// <summary>
        /// Each unignored name must have no whitespace and contain only ASCII letters, digits and
        /// underscores, and, unless it is a group, must start with one of the listed identifiers. A
        /// space breaks both of the first two rules, so such a name yields two errors.
        /// </summary>
        protected void ValidateLayerNames(PSDGraphNode psdNodeGraph)
        {
            foreach (var node in psdNodeGraph.GetUnignored())
            {
                CheckIfValid(!ValidationConstants.ContainsWhitespace(node.Layer.name), "Whitespace found in {0}", ValidationLevel.Error, node.Layer.name);
                CheckIfValid(!ValidationConstants.ContainsInvalidCharacter(node.Layer.name), "Invalid character found in {0}", ValidationLevel.Error, node.Layer.name);
                CheckIfValid(node.Layer.IsLayerGroup()
                             || node.Layer.name.StartsWith(PSDConstants.SceneThumbnailIdentifier)
                             || node.Layer.name.StartsWith(PSDConstants.BackgroundIdentifier)
                             || node.Layer.name.StartsWith(PSDConstants.MainSceneIdentifier)
                             || node.Layer.name.StartsWith(PSDConstants.MiniScenePrefix)
                             || node.Layer.name.StartsWith(PSDConstants.UIIdentifier)
                             || node.Layer.name.StartsWith(PSDConstants.ClueIdentifier)
                             || node.Layer.name.StartsWith(PSDConstants.ItemIdentifier)
                             || node.Layer.name.StartsWith(PSDConstants.HitIdentifier)
                             || node.Layer.name.StartsWith(PSDConstants.CastIdentifier)
                             || node.Layer.name.StartsWith(PSDConstants.OriginIdentifier)
                             || node.Layer.name.StartsWith(PSDConstants.CoverIdentifier),
                             "Invalid name for layer - {0}", ValidationLevel.Error, node.Layer.name);
            }
        }

        virtual protected void ValidateInteractablesInScene(PSDGraphNode scene)
        {
            foreach (var interactableLayerNode in scene)
            {
                // Enumeration yields the scene node itself, which is skipped along with non-group
                // layers, so only groups are checked.
                if (interactableLayerNode == scene || interactableLayerNode.Layer.IsLayerGroup() == false)
                    continue;

                ValidateInteractableIsUnique(interactableLayerNode);
                ValidateInteractablesComponents(interactableLayerNode);
                ValidateInteractableSize(interactableLayerNode);
            }
        }

        /// <summary>
        /// The error is recorded only when the count reaches 2, so a name used three times still
        /// yields a single error.
        /// </summary>
        virtual protected void ValidateInteractableIsUnique(PSDGraphNode interactable)
        {
            if (!interactablesInScene.ContainsKey(interactable.Layer.name))
            {
                interactablesInScene.Add(interactable.Layer.name, 1);                
            }
            else
            {
                interactablesInScene[interactable.Layer.name] += 1;
                if (interactablesInScene[interactable.Layer.name] == 2)
                {
                    CheckIfValid(false, "'{0}' found multiple times, there can only be one", ValidationLevel.Error, interactable.Layer.name);
                }
            }
        }

        protected void ValidateInteractablesComponents(PSDGraphNode interactable)
        {
            int itemCount = 0;
            int hitCount = 0;
            // Enumeration yields the group itself, which is skipped.
            foreach (var component in interactable)
            {
                if (component == interactable) continue;

                if (component.Layer.IsItem())
                {
                    itemCount++;
                }
                else if (component.Layer.IsHit())
                {
                    hitCount++;
                }
                else
                {
                    // Any other child must be a cover, cast or origin; e.g. a group with item, hit
                    // and 'glow' fails once, for 'glow'.
                    CheckIfValid(component.Layer.IsCover() || component.Layer.IsCast() || component.Layer.IsItemOrigin(), "In '{0}' only extra layers named '{1}','{2}',{3} are valid.", ValidationLevel.Error, interactable.Layer.name, PSDConstants.CoverIdentifier, PSDConstants.CastIdentifier, PSDConstants.OriginIdentifier);
                }
            }

            CheckIfValid(itemCount == InteractableItemCount, "'{0}' requires one '{1}' in layer", ValidationLevel.Error, interactable.Layer.name, PSDConstants.ItemIdentifier);
            CheckIfValid(hitCount == InteractableHitCount, "'{0}' requires one '{1}' in layer", ValidationLevel.Error, interactable.Layer.name, PSDConstants.HitIdentifier);
        }

        protected void ValidateInteractableSize(PSDGraphNode interactable)
        {
            PSDGraphNode interactableItem = interactable.FindChild(PSDConstants.ItemIdentifier);
            PSDGraphNode interactableCast = interactable.FindChild(PSDConstants.CastIdentifier);
            // Cast and cover are optional, and their checks run only when FindChild returns them.
            PSDGraphNode interactableCover = interactable.FindChild(PSDConstants.CoverIdentifier);

            CheckIfValid(GetLayerArea(interactableItem.Layer) > MinItemAreaInPixels, "Item layer area for {0} is too small, must be at least {1}px", ValidationLevel.Error, interactable.Layer.name, MinItemAreaInPixels);
            if (interactableCast != null)
            {
                // An oversized cast is only a warning, while an oversized cover is an error.
                CheckIfValid(!IsMoreThanPercentLarger(interactableCast.Layer, interactableItem.Layer, MaxCoverOrCastSizeAsPercent), "Cast layer for '{0}' is too large!", ValidationLevel.Warning, interactable.Layer.name);
            }
            if (interactableCover != null)
            {
                CheckIfValid(!IsMoreThanPercentLarger(interactableCover.Layer, interactableItem.Layer, MaxCoverOrCastSizeAsPercent), "Cover layer for '{0}' is too large!", ValidationLevel.Error, interactable.Layer.name);
            }
        }

        /// <summary>
        /// Width and height ratios are compared separately; e.g. at 300 percent, a 200 by 50 layer
        /// over a 60 by 60 item gives a width ratio of 3.33, so the result is true.
        /// </summary>
        protected bool IsMoreThanPercentLarger(PSDLayer layer, PSDLayer originalLayer, float percent)
        {
            float percentMultiplier = percent / 100f;
            float widthMultiplierDiff = layer.Width() / (float)originalLayer.Width();
            float heightMultiplierDiff = layer.Height() / (float)originalLayer.Height();
            return widthMultiplierDiff > percentMultiplier || heightMultiplierDiff > percentMultiplier;
        }

        protected int GetLayerArea(PSDLayer layer)
        {
            // Compared against MinItemAreaInPixels; e.g. 66 by 66 gives 4356, which passes.
            return layer.Width() * layer.Height();
        }
    }

    /// <summary>
    /// Regex tests for layer names; each pattern is compiled once into a static field and reused.
    /// </summary>
    static public class ValidationConstants
    {
        private static System.Text.RegularExpressions.Regex WhitespaceRegex = new System.Text.RegularExpressions.Regex(@"\s");
        /// <summary>
        /// Matches any character other than an ASCII letter, digit or underscore, so spaces,
        /// hyphens and non-ASCII letters all match.
        /// </summary>
        private static System.Text.RegularExpressions.Regex InvalidCharacterRegex = new System.Text.RegularExpressions.Regex(@"[^a-zA-Z0-9_]");
        private static System.Text.RegularExpressions.Regex UpperCaseRegex = new System.Text.RegularExpressions.Regex(@"[A-Z]");        

        static public bool ContainsWhitespace(string name)
        {
            return WhitespaceRegex.Match(name).Success;
        }

        static public bool ContainsInvalidCharacter(string name)
        {
            return InvalidCharacterRegex.Match(name).Success;
        }

        static public bool ContainsUpperCase(string name)
        {
            // True when any ASCII uppercase letter appears anywhere in the name.
            return UpperCaseRegex.Match(name).Success;
        }
    }
}
