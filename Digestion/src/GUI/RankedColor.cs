using System.Drawing;

namespace Digestion.GUI
{
    /// <summary>
    /// A colour with a rank and a label. Where several colours apply to one peptide the callers
    /// keep the one of highest rank; the legend shows the label beside the colour. It paints as
    /// its colour wherever a Color is expected.
    /// </summary>
    public class RankedColor
    {
        public RankedColor(int rank, Color color, string label)
        {
            this.Rank = rank;
            this.Color = color;
            this.Label = label;
        }

        public int Rank { get; private set; }

        public Color Color { get; private set; }

        public string Label { get; private set; }

        public static implicit operator Color(RankedColor rankedColor)
        {
            return rankedColor.Color;
        }
    }
}
