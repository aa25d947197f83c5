// The game's helpers on UI graphics and texts (Alsanor.Adv5.Core): set the alpha of the colour, set a text.
using TMPro;
using UnityEngine.UI;

namespace Alsanor.Adv5.Core
{
    public static class GraphicExtensions
    {
        public static void Alpha(this Graphic graphic, float alpha = 1f)
        {
            var color = graphic.color;
            color.a = alpha;
            graphic.color = color;
        }

        public static void SetTextInternal(this TextMeshProUGUI text, string value)
        {
            text.text = value;
        }
    }
}
