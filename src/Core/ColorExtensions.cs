/*
 * Converts between Color and six-digit RGB hex strings, and replaces a colour's alpha. Hex output
 * drops alpha, e.g. red gives "FF0000", and parsed colours get alpha 255.
 */
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public static class ColorExtensions
    {
        public static string ToHex(this Color color)
        {
            Color32 color32 = color;
            string hex = color32.r.ToString("X2") + color32.g.ToString("X2") + color32.b.ToString("X2");
            return hex;
        }

        public static Color ToColor(this string hex)
        {
            // An optional leading '#' is stripped. An empty string fails at hex[0], fewer than six
            // digits make Substring throw, and any characters after the sixth digit are ignored.
            if (hex[0] == '#')
            {
                hex = hex.Substring(1);
            }

            byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            return new Color32(r, g, b, 255);
        }

        public static Color SetAlpha(this Color color, float alpha)
        {
            return new Color(color.r, color.g, color.b, alpha);
        }
    }
}
