/*
 * Draws a formula given as HTML-like text. Setting ChemicalFormula or DocumentText stores the text
 * and invalidates the control. OnPaint then walks the tags from left to right, drawing each run of
 * text at a growing x, raised or lowered as sup and sub tags open and close.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ProteomicsTools.Molecule;

namespace ProteomicsTools.GUIElements
{
    /// <summary>
    /// Shows a formula written as a small HTML document: the text is drawn with the control's
    /// font, &lt;sup&gt; parts raised and &lt;sub&gt; parts lowered in a smaller font; other tags
    /// are left out.
    /// </summary>
    public class ChemicalFormulaTextBox : Control
    {
        /// <summary>
        /// Matches an opening or closing tag: group 1 is the slash and group 2 is the tag name.
        /// </summary>
        private static readonly Regex TAG = new Regex(@"<(/?)(\w+)[^>]*>", RegexOptions.Compiled);
        private string documentText = "";
        private ChemicalFormula chemicalFormula;

        public ChemicalFormulaTextBox()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public string DocumentText
        {
            get { return documentText; }
            set
            {
                documentText = value ?? "";
                Invalidate();
            }
        }

        /// <summary>
        /// Shows the formula in its delta notation, e.g. "+H2-O"; null shows nothing.
        /// </summary>
        public ChemicalFormula ChemicalFormula
        {
            get { return chemicalFormula; }
            set
            {
                chemicalFormula = value;
                DocumentText = value == null ? "" : value.CLPPIDString;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Superscripts and subscripts are drawn in a font 70% of the control's size.
            using (Font small = new Font(Font.FontFamily, Font.Size * 0.7f))
            {
                int baseLine = (Height - Font.Height) / 2;
                int x = 2;
                int shift = 0;
                int position = 0;
                // The appended <end> tag gives a final match, so the text after the last real tag
                // is drawn too.
                foreach (Match tag in TAG.Matches(documentText + "<end>"))
                {
                    string text = System.Net.WebUtility.HtmlDecode(documentText.Substring(position, Math.Min(tag.Index, documentText.Length) - position));
                    if (text.Length > 0)
                    {
                        Font font = shift == 0 ? Font : small;
                        // A superscript rises by a third of the font height. A subscript's bottom
                        // sits a quarter font height below the normal text's bottom.
                        int y = baseLine + (shift < 0 ? -Font.Height / 3 : shift > 0 ? Font.Height - small.Height + Font.Height / 4 : 0);
                        TextRenderer.DrawText(e.Graphics, text, font, new Point(x, y), ForeColor, TextFormatFlags.NoPadding);
                        x += TextRenderer.MeasureText(e.Graphics, text, font, Size.Empty, TextFormatFlags.NoPadding).Width;
                    }
                    string name = tag.Groups[2].Value.ToLowerInvariant();
                    if (name == "sup" || name == "sub")
                    {
                        // A closing sup or sub returns to the baseline. Nesting is not tracked, so
                        // the latest tag decides.
                        shift = tag.Groups[1].Value == "/" ? 0 : (name == "sup" ? -1 : 1);
                    }
                    position = Math.Min(tag.Index + tag.Length, documentText.Length);
                }
            }
        }
    }
}
