/*
 * Named TextMesh Pro sprite icons, each held as an instance with a sprite name, plus an extension
 * that turns one into an inline sprite tag.
 */
namespace Alsanor.Adv5.Core
{
    /// <summary>
    /// Custom text mesh pro icons as constants 
    /// </summary>
    public class TextMeshProConstants
    {
        /// <summary>
        /// Each instance only stores its sprite name. With no Equals override, instances compare by
        /// reference.
        /// </summary>
        public static TextMeshProConstants Diamonds = new TextMeshProConstants("fnt_ic_diamond");
        public static TextMeshProConstants Flowers = new TextMeshProConstants("fnt_ic_flower");
        public static TextMeshProConstants FlowersContext = new TextMeshProConstants("fnt_ic_context_flower");
        public static TextMeshProConstants LevelContext = new TextMeshProConstants("fnt_ic_context_lvl");
        public static TextMeshProConstants Coins = new TextMeshProConstants("fnt_ic_coin");
        public static TextMeshProConstants Stars = new TextMeshProConstants("fnt_ic_star");
        public static TextMeshProConstants Compass = new TextMeshProConstants("fnt_ic_compass");
        public static TextMeshProConstants Energy = new TextMeshProConstants("fnt_ic_energy");
        public static TextMeshProConstants Time = new TextMeshProConstants("fnt_ic_clock");
        public static TextMeshProConstants Size = new TextMeshProConstants("fnt_ic_grid");
        public static TextMeshProConstants MasteryBox = new TextMeshProConstants("fnt_ic_masterybox");

        /// <summary>
        /// internal, so the extension class in this assembly can read it.
        /// </summary>
        internal string name;

        public TextMeshProConstants(string name)
        {
            this.name = name;
        }
    }

    public static class TextMeshProConstantsExtension
    {
        /// <summary>
        /// E.g. Coins gives &lt;sprite name="fnt_ic_coin"&gt;, which TextMesh Pro renders as that
        /// sprite from its sprite asset.
        /// </summary>
        public static string ToFormattedString(this TextMeshProConstants constant)
        {
            return string.Format("<sprite name=\"{0}\">", constant.name);
        }
    }
}
