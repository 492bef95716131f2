using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GuiTemplates;
using ProteomicsTools.TransferObjects.Digest;
using ProteomicsTools.TransferObjects.Interfaces;
using Telerik.WinControls.UI;

namespace Digestion.GUI
{
    /// <summary>
    /// A protein's sequence with its digest peptides drawn as boxes behind the residues, under a
    /// header with the protein's name and coverage; a click on the header expands or collapses
    /// the sequence. Before painting, PaintingPeptideBox is raised for every peptide so that the
    /// handler colours the box or hides it. Panels dock to the top of their parent in the order
    /// they are added.
    /// </summary>
    public class ProteinCoverageCollapsiblePanel : RadPanel
    {
        private const int HEADER_HEIGHT = 22;
        private const int LINE_HEIGHT = 18;
        private const int NUMBER_WIDTH = 50;
        private const int MARGIN = 6;

        private static readonly Font SEQUENCE_FONT = new Font(FontFamily.GenericMonospace, 9f);

        private IProtein protein;
        private List<DigestPeptide> peptides = new List<DigestPeptide>();
        private bool expanded;
        private int residueWidth;
        private int residuesPerLine = 10;

        /// <summary>
        /// Raised for each peptide on every paint, before the boxes are drawn.
        /// </summary>
        public event EventHandler<PaintingPeptideEventArgs> PaintingPeptideBox;

        public ProteinCoverageCollapsiblePanel()
        {
            this.Dock = DockStyle.Top;
            this.BackColor = Color.White;
            this.PanelElement.PanelBorder.ForeColor = TemplateColors.BORDER_LIGHT;
            this.residueWidth = TextRenderer.MeasureText("W", SEQUENCE_FONT, Size.Empty, TextFormatFlags.NoPadding).Width;
            this.Height = HEADER_HEIGHT;
        }

        public bool IsExpanded
        {
            get { return expanded; }
        }

        /// <summary>
        /// Shows the protein with these peptides (windows into its sequence).
        /// </summary>
        public void SetData(IProtein protein, List<DigestPeptide> peptides)
        {
            this.protein = protein;
            this.peptides = peptides ?? new List<DigestPeptide>();
            ReCalculate();
        }

        public void Expand()
        {
            expanded = true;
            ReCalculate();
        }

        public void Collapse()
        {
            expanded = false;
            ReCalculate();
        }

        /// <summary>
        /// Fits the residues per line (whole tens) to the width and the height to the lines.
        /// </summary>
        public void ReCalculate()
        {
            int available = Width - NUMBER_WIDTH - 2 * MARGIN;
            residuesPerLine = Math.Max(10, available / residueWidth / 10 * 10);
            int length = protein == null ? 0 : protein.Sequence.Length;
            int lines = (length + residuesPerLine - 1) / residuesPerLine;
            Height = expanded ? HEADER_HEIGHT + lines * LINE_HEIGHT + MARGIN : HEADER_HEIGHT;
            Invalidate();
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            if (protein != null && expanded)
            {
                ReCalculate();
            }
        }

        /// <summary>
        /// Added panels are stacked below the ones added before.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent != null)
            {
                BringToFront();
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Y < HEADER_HEIGHT)
            {
                if (expanded)
                {
                    Collapse();
                }
                else
                {
                    Expand();
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (protein == null)
            {
                return;
            }
            string sequence = protein.Sequence;

            // The handler decides each box first; the coverage counts the visible ones.
            List<PaintingPeptideEventArgs> boxes = new List<PaintingPeptideEventArgs>();
            bool[] covered = new bool[sequence.Length];
            foreach (DigestPeptide peptide in peptides)
            {
                PaintingPeptideEventArgs box = new PaintingPeptideEventArgs(protein, peptide, TemplateColors.BORDER_DARK, TemplateColors.TELVOTRO_LIGHT_BLUE);
                if (PaintingPeptideBox != null)
                {
                    PaintingPeptideBox(this, box);
                }
                if (box.Visible)
                {
                    boxes.Add(box);
                    for (int i = peptide.Offset; i < peptide.Offset + peptide.Length && i < covered.Length; i++)
                    {
                        covered[i] = true;
                    }
                }
            }
            int coveredCount = 0;
            foreach (bool c in covered)
            {
                coveredCount += c ? 1 : 0;
            }

            string name = string.IsNullOrEmpty(protein.InferenceId) ? protein.FastaDescription : protein.InferenceId;
            string coverage = sequence.Length == 0 ? "" : string.Format("  ({0:0.0} % coverage, {1} aa)", 100.0 * coveredCount / sequence.Length, sequence.Length);
            using (Font bold = new Font(Font, FontStyle.Bold))
            {
                TextRenderer.DrawText(e.Graphics, (expanded ? "- " : "+ ") + name + coverage, bold,
                    new Rectangle(MARGIN, 0, Math.Max(0, Width - 2 * MARGIN), HEADER_HEIGHT), TemplateColors.BORDER_DARK,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            }
            if (!expanded)
            {
                return;
            }

            // A box running over the end of a line is drawn in one piece per line.
            foreach (PaintingPeptideEventArgs box in boxes)
            {
                int start = box.Peptide.Offset;
                int end = Math.Min(sequence.Length, box.Peptide.Offset + box.Peptide.Length);
                while (start < end)
                {
                    int lineEnd = Math.Min(end, (start / residuesPerLine + 1) * residuesPerLine);
                    Rectangle r = new Rectangle(residueX(start), lineY(start), (lineEnd - start) * residueWidth, LINE_HEIGHT - 2);
                    using (Brush fill = new SolidBrush(box.FillColor))
                    {
                        e.Graphics.FillRectangle(fill, r);
                    }
                    using (Pen border = new Pen(box.BorderColor))
                    {
                        e.Graphics.DrawRectangle(border, r);
                    }
                    start = lineEnd;
                }
            }

            for (int i = 0; i < sequence.Length; i++)
            {
                if (i % residuesPerLine == 0)
                {
                    TextRenderer.DrawText(e.Graphics, (i + 1).ToString(), SEQUENCE_FONT, new Rectangle(MARGIN, lineY(i), NUMBER_WIDTH - MARGIN, LINE_HEIGHT - 2),
                        Color.Gray, TextFormatFlags.Right | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
                }
                TextRenderer.DrawText(e.Graphics, sequence[i].ToString(), SEQUENCE_FONT, new Rectangle(residueX(i), lineY(i), residueWidth, LINE_HEIGHT - 2),
                    Color.Black, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            }
        }

        private int residueX(int index)
        {
            return MARGIN + NUMBER_WIDTH + (index % residuesPerLine) * residueWidth;
        }

        private int lineY(int index)
        {
            return HEADER_HEIGHT + (index / residuesPerLine) * LINE_HEIGHT;
        }
    }
}
