/*
 * A Telerik button that shows one icon normally and swaps to a second icon while the mouse is over
 * it, with the text drawn below the icon. The constructor wires the MouseEnter and MouseLeave
 * handlers, and each handler assigns one of the two stored images. The button can also carry a
 * menu panel reference and a fixed index for callers to read back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.UI;

namespace GuiTemplates.BGSGUIDesign
{
    public class MouseHoverButton : RadButton
    {
        /// <summary>
        /// Both icons are kept for the life of the button, because the hover handlers reassign them
        /// on every enter and leave.
        /// </summary>
        private Image defaultIcon, hoverIcon;
        private TELVOTROMenuPanel connectedPanel;
        public readonly int Index;

        public MouseHoverButton(string buttonText, Image defaultIcon, Image hoverIcon, int index)
        {
            this.defaultIcon = defaultIcon;
            this.hoverIcon = hoverIcon;
            // Hovering is tracked only through these two events, so the image follows the pointer
            // without any timer or polling.
            this.MouseEnter += button_MouseEnter;
            this.MouseLeave += button_MouseLeave;
            this.Image = defaultIcon;
            ((RadButton)this).Text = buttonText;
            ((RadButton)this).ButtonElement.ShowBorder = false;
            ((RadButton)this).ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            ((RadButton)this).ButtonElement.ShowBorder = false;
            ((RadButton)this).TextImageRelation = TextImageRelation.ImageAboveText;
            Index = index;
        }

        private void button_MouseLeave(object sender, EventArgs e)
        {
            ((RadButton)this).Image = defaultIcon;
        }

        private void button_MouseEnter(object sender, EventArgs e)
        {
            ((RadButton)this).Image = hoverIcon;
        }

        /// <summary>
        /// Writes all four gradient colours of the button's first FillPrimitive child, so the fill
        /// is solid whatever gradient the theme would draw.
        /// </summary>
        public void setButtonColor(System.Drawing.Color color)
        {
            ((FillPrimitive)((RadButton)this).ButtonElement.GetChildrenByType(typeof(FillPrimitive))[0]).BackColor = color;
            ((FillPrimitive)((RadButton)this).ButtonElement.GetChildrenByType(typeof(FillPrimitive))[0]).BackColor2 = color;
            ((FillPrimitive)((RadButton)this).ButtonElement.GetChildrenByType(typeof(FillPrimitive))[0]).BackColor3 = color;
            ((FillPrimitive)((RadButton)this).ButtonElement.GetChildrenByType(typeof(FillPrimitive))[0]).BackColor4 = color;
        }

        /// <summary>
        /// Holds whatever panel the caller attaches; the button itself never reads it.
        /// </summary>
        public TELVOTROMenuPanel ConnectedPanel
        {
            set => connectedPanel = value;
            get => connectedPanel;
        }
    }
}
