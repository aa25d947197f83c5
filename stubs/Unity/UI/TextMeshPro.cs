// Stand-in for TextMeshPro (TMPro.TMP_Text, TextMeshProUGUI, TextAlignmentOptions): the text and its settings are kept;
// nothing is drawn, and the rendered size is reckoned plainly from the characters and the font size.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        Left,
        Center,
    }

    public abstract class TMP_Text : Graphic
    {
        private string textValue = "";

        public string text { get { return textValue; } set { textValue = value ?? ""; } }
        public float fontSize { get; set; } = 36f;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.Left;

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        // Width of the longest line and height of all lines, each character half the font size wide.
        public Vector2 GetRenderedValues()
        {
            if (textValue.Length == 0)
            {
                return Vector2.zero;
            }
            var lines = textValue.Split('\n');
            var longest = 0;
            foreach (var line in lines)
            {
                longest = Math.Max(longest, line.Length);
            }
            return new Vector2(longest * fontSize * 0.5f, lines.Length * fontSize * 1.2f);
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
