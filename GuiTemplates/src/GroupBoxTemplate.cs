/*
 * Paints a white panel with a one-pixel frame and a hand-drawn 25-pixel header: an optional icon,
 * the title in bold and a rule under the header, all in the border colour. Title, HeaderImage and
 * BorderColor invalidate on change so the next paint shows them, and the padding keeps docked
 * children clear of the header.
 */
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace GuiTemplates
{
    /// <summary>
    /// Framed panel with a 25 pixel header that shows HeaderImage and Title; the default padding
    /// keeps the children below the header and inside the frame.
    /// </summary>
    public class GroupBoxTemplate : RadPanel
    {
        private const int HEADER_HEIGHT = 25;
        private string title = "";
        private Image headerImage;

        public GroupBoxTemplate()
        {
            this.BackColor = Color.White;
            // The top padding is HEADER_HEIGHT + 1 so children start below the header and its
            // one-pixel rule; the other sides clear the one-pixel frame.
            this.Padding = new Padding(1, HEADER_HEIGHT + 1, 1, 1);
            this.PanelElement.PanelBorder.Width = 1;
            this.BorderColor = TemplateColors.BORDER_DARK;
        }

        /// <summary>
        /// With fill set the box fills its parent.
        /// </summary>
        public GroupBoxTemplate(string title, bool fill) : this()
        {
            this.Title = title;
            if (fill)
            {
                this.Dock = DockStyle.Fill;
            }
        }

        public string Title
        {
            get { return title; }
            set
            {
                // Null becomes empty, so the getter and DrawText never see null.
                title = value ?? "";
                Invalidate();
            }
        }

        public Image HeaderImage
        {
            get { return headerImage; }
            set
            {
                headerImage = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Colour of the frame and of the line under the header.
        /// </summary>
        public Color BorderColor
        {
            get { return this.PanelElement.PanelBorder.ForeColor; }
            set
            {
                this.PanelElement.PanelBorder.ForeColor = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int x = 6;
            if (headerImage != null)
            {
                // The icon is capped at 16 pixels: with a 25-pixel header min(16, 21) = 16, drawn
                // at y = (25 - 16) / 2 = 4, and the title then starts at x = 6 + 16 + 4 = 26.
                int size = System.Math.Min(16, HEADER_HEIGHT - 4);
                e.Graphics.DrawImage(headerImage, new Rectangle(x, (HEADER_HEIGHT - size) / 2, size, size));
                x += size + 4;
            }
            using (Font bold = new Font(Font, FontStyle.Bold))
            {
                // The width is clamped to 0 so a panel narrower than x + 4 gives no negative
                // rectangle; EndEllipsis shortens titles that do not fit.
                TextRenderer.DrawText(e.Graphics, title, bold, new Rectangle(x, 0, System.Math.Max(0, Width - x - 4), HEADER_HEIGHT),
                    BorderColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            }
            using (Pen pen = new Pen(BorderColor))
            {
                // The rule lies on row HEADER_HEIGHT, the row the top padding leaves free.
                e.Graphics.DrawLine(pen, 0, HEADER_HEIGHT, Width, HEADER_HEIGHT);
            }
        }
    }
}
