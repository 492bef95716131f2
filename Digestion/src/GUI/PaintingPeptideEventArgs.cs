using System;
using System.Drawing;
using ProteomicsTools.TransferObjects.Digest;
using ProteomicsTools.TransferObjects.Interfaces;

namespace Digestion.GUI
{
    /// <summary>
    /// Raised for each peptide box a coverage panel is about to paint: the handler sets the
    /// box's colours or hides it.
    /// </summary>
    public class PaintingPeptideEventArgs : EventArgs
    {
        public PaintingPeptideEventArgs(IProtein protein, DigestPeptide peptide, Color borderColor, Color fillColor)
        {
            this.Protein = protein;
            this.Peptide = peptide;
            this.BorderColor = borderColor;
            this.FillColor = fillColor;
            this.Visible = true;
        }

        public IProtein Protein { get; private set; }

        /// <summary>
        /// The peptide's window into the protein sequence (Offset, Length).
        /// </summary>
        public DigestPeptide Peptide { get; private set; }

        public Color BorderColor { get; set; }

        public Color FillColor { get; set; }

        /// <summary>
        /// False leaves the box out; it then does not count towards the coverage either.
        /// </summary>
        public bool Visible { get; set; }
    }
}
