/*
 * One sequence cell's data: item config, level flag, flowers, index, filled bars and highlight.
 */
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Landmark
{
    public class SequenceState
    {
        public IsoItemConfig IsoItem;
        public bool IsLevel;
        public int Flowers;
        public int Index;
        public int BarProgress;
        public SequenceHighlightType Highlight;
    }
}
