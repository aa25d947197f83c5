/*
 * Classifies layers by name for scene parsing and validation. Each test compares a layer name with
 * a PSDConstants value, either exactly or as a prefix, and one test uses a regex. Prefix tests can
 * overlap, so callers set precedence by the order in which they ask.
 */
using System.Text.RegularExpressions;
using PsdParser;

namespace Alsanor.Adv5.Tools
{
    public static class PSDLayerExtensionsScene
    {
        /// <summary>
        /// Prefix match, so any name that begins with the ignore marker counts, whatever follows.
        /// </summary>
        public static bool IsIgnored(this PSDLayer layer)
        {
            return layer.name.StartsWith(PSDConstants.IgnorePrefix);
        }

        /// <summary>
        /// String equality is ordinal and case-sensitive, so a differently cased name does not
        /// match.
        /// </summary>
        public static bool IsCover(this PSDLayer layer)
        {
            return layer.name == PSDConstants.CoverIdentifier;
        }

        public static bool IsItem(this PSDLayer layer)
        {
            return layer.name == PSDConstants.ItemIdentifier;
        }

        public static bool IsClue(this PSDLayer layer)
        {
            return layer.name.StartsWith(PSDConstants.ClueIdentifier);
        }

        public static bool IsBlocker(this PSDLayer layer)
        {
            return layer.name.StartsWith(PSDConstants.BlockerIdentifier);
        }

        public static bool IsCast(this PSDLayer layer)
        {
            return layer.name == PSDConstants.CastIdentifier;
        }

        public static bool IsHit(this PSDLayer layer)
        {
            return layer.name == PSDConstants.HitIdentifier;
        }

        public static bool IsBackground(this PSDLayer layer)
        {
            return layer.name.StartsWith(PSDConstants.BackgroundIdentifier);
        }

        public static bool IsThumbnail(this PSDLayer layer)
        {
            return layer.name.StartsWith(PSDConstants.SceneThumbnailIdentifier);
        }
        
        public static bool IsItemOrigin(this PSDLayer layer)
        {
            return layer.name.StartsWith(PSDConstants.OriginIdentifier);
        }

        public static bool IsIsoItemAnimation(this PSDLayer layer)
        {
            // A new Regex is built on every call; without anchors in the pattern, a match anywhere
            // in the name counts.
            var regex = new Regex(PSDConstants.AnimationPattern);
            return regex.IsMatch(layer.name);
        }
        
        public static bool IsShop(this PSDLayer layer)
        {
            return layer.name == PSDConstants.ShopIdentifier;
        }

        public static bool IsShadow(this PSDLayer layer)
        {
            return layer.name == PSDConstants.Shadow;
        }
    }    
}
