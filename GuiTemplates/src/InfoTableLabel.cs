/*
 * Label for info tables: bold text is centered as a heading, regular text left-aligned, with an
 * optional tooltip.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace GuiTemplates
{
    public class InfoTableLabel : RadLabel
    {
        public InfoTableLabel(String text, Boolean bold, String tooltip = null)
        {
            Text = text;
            if (tooltip != null)
            {
                LabelElement.ToolTipText = tooltip;
            }
            FontStyle style = bold ? FontStyle.Bold : FontStyle.Regular;

            TextAlignment = bold ? System.Drawing.ContentAlignment.MiddleCenter : System.Drawing.ContentAlignment.MiddleLeft;
            // Derives a new font from the current one with only the style changed.
            this.Font = new System.Drawing.Font(this.Font, style);
            
        }
    }
}
