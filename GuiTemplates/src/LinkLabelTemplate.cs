/*
 * Link-styled controls: a WinForms link in program colours, and Telerik list items that show a
 * text line next to a clickable label. A ListDataItemWithLinkLabel subclass supplies the text,
 * link text, font and colour. The visual item reads these in SynchronizeProperties, and a click on
 * its link element calls the data item's OnLinkClick, which raises LinkClick. The Right variant
 * only moves the link to the right edge.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Docking;
using Telerik.WinControls;
using Telerik.WinControls.Layouts;



namespace GuiTemplates {
    /// <summary>
    /// A link in the program's colours that underlines while the pointer is over it; the callers
    /// act on Click or LinkClicked.
    /// </summary>
    public class LinkLabelTemplate : LinkLabel {
        public LinkLabelTemplate() {
            LinkBehavior = LinkBehavior.HoverUnderline;
            LinkColor = TemplateColors.TELVOTRO_BLUE;
            ActiveLinkColor = TemplateColors.BORDER_DARK;
            DisabledLinkColor = SystemColors.GrayText;
            AutoSize = true;
        }

        /// <summary>
        /// Runs the default constructor first, so the colours and hover underline apply before the
        /// text is set.
        /// </summary>
        public LinkLabelTemplate(string text) : this() {
            Text = text;
        }
    }

    /// <summary>
    /// The visual items below cast their Data to this type, so a list using them needs data items
    /// derived from it or the cast throws.
    /// </summary>
    public abstract class ListDataItemWithLinkLabel : RadListDataItem {
        public ListDataItemWithLinkLabel() {
        }

        public ListDataItemWithLinkLabel(string text) : base(text) {
        }

        public abstract string getFirstLine();

        public abstract string getLinkText();

        /// <summary>
        /// Bold monospace at the item's font size, created anew on each call.
        /// </summary>
        public virtual Font getLinkFont() {
            return new Font(FontFamily.GenericMonospace.Name, this.Font.Size, FontStyle.Bold);
        }
        public virtual Color getLinkColor() {
            return Color.Black;
        }

        public event EventHandler LinkClick;

        /// <summary>
        /// Internal, so only code in this assembly raises it; with no subscribers it does nothing.
        /// </summary>
        internal void OnLinkClick() {
            if (LinkClick != null) {
                LinkClick(this, new EventArgs());
            }
        }


    }

    public class ListVisualItemWithLinkLabelLeft : RadListVisualItem {
        private RadLabelElement namelabel = new RadLabelElement();
        /// <summary>
        /// The element created here is replaced in CreateChildElements by the one from
        /// getLine2Control.
        /// </summary>
        public RadLabelElement linkLabel = new RadLabelElement();

        protected override void CreateChildElements() {
            base.CreateChildElements();
            DockLayoutPanel panel = new DockLayoutPanel();
            this.linkLabel = this.getLine2Control();
            namelabel.NotifyParentOnMouseInput = true;
            // Overrides the false that getLine2Control set on the element.
            linkLabel.NotifyParentOnMouseInput = true;
            linkLabel.MouseEnter += new EventHandler(linkLabel_MouseEnter);
            linkLabel.MouseLeave += new EventHandler(linkLabel_MouseLeave);
            panel.NotifyParentOnMouseInput = true;

            // Left: both labels dock left, with the link added first so it sits at the left edge.
            // Right: the link docks right with right-aligned text, and the name fills the
            // remaining space.
            if (this.isLinkLabelLeft() == true) {
                namelabel.StretchHorizontally = true;
                DockLayoutPanel.SetDock(linkLabel, Telerik.WinControls.Layouts.Dock.Left);
                DockLayoutPanel.SetDock(namelabel, Telerik.WinControls.Layouts.Dock.Left);
                panel.Children.Add(linkLabel);
                panel.Children.Add(namelabel);
            } else {
                linkLabel.StretchHorizontally = true;
                linkLabel.AutoSize = true;
                DockLayoutPanel.SetDock(linkLabel, Telerik.WinControls.Layouts.Dock.Right);
                DockLayoutPanel.SetDock(namelabel, Telerik.WinControls.Layouts.Dock.Left);
                this.linkLabel.TextAlignment = ContentAlignment.MiddleRight;
                panel.Children.Add(linkLabel);
                panel.Children.Add(namelabel);
            }

            this.Children.Add(panel);
        }

        protected virtual bool isLinkLabelLeft() {
            return true;
        }

        private void linkLabel_MouseLeave(object sender, EventArgs e) {
            this.linkLabel.ElementTree.Control.Cursor = Cursors.Default;
        }

        private void linkLabel_MouseEnter(object sender, EventArgs e) {
            this.linkLabel.ElementTree.Control.Cursor = Cursors.Hand;
        }
        
        /// <summary>
        /// Subclasses can return another element, but the click wiring that leads to LinkClick is
        /// made here, so an override must attach its own handler.
        /// </summary>
        protected virtual RadLabelElement getLine2Control() {
            RadLabelElement lil = new RadLabelElement();
            lil.ForeColor = Color.Black;
            lil.NotifyParentOnMouseInput = false;
            lil.CaptureOnMouseDown = true;
            lil.Font = new Font(FontFamily.GenericMonospace.Name, lil.Font.Size, FontStyle.Bold);

            lil.Click += new EventHandler(linkLabel_Click);
            lil.TextAlignment = ContentAlignment.TopLeft;

            return lil;
        }

        /// <summary>
        /// Throws InvalidCastException if the bound data item is not a ListDataItemWithLinkLabel.
        /// </summary>
        private void linkLabel_Click(object sender, EventArgs e) {
            ListDataItemWithLinkLabel lil = (ListDataItemWithLinkLabel)this.Data;
            lil.OnLinkClick();
        }

        protected override void SynchronizeProperties() {
            base.SynchronizeProperties();
            // Clears the item's own text so that only the two labels show, then reloads both
            // labels and the link style from the data item.
            this.Text = "";
            ListDataItemWithLinkLabel lil = (ListDataItemWithLinkLabel)this.Data;
            this.namelabel.Text = lil.getFirstLine();
            this.linkLabel.Text = lil.getLinkText();

            this.linkLabel.ForeColor = lil.getLinkColor();
            this.linkLabel.Font = lil.getLinkFont();
        }


        /// <summary>
        /// Themes style this item as a plain RadListVisualItem.
        /// </summary>
        protected override Type ThemeEffectiveType {
            get {
                return typeof(RadListVisualItem);
            }
        }

    }


    public class ListVisualItemWithLinkLabelRight : ListVisualItemWithLinkLabelLeft {

        protected override bool isLinkLabelLeft() {
            return false;
        }
    }
}
