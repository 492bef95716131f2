using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace GuiTemplates
{
    /// <summary>
    /// split button, which works like a combobox
    /// you can add items via AddItem, placing them in a hidden dropdown button,
    /// after selecting the value you received the currently selected value with .SelectedItem. note, that the assignment is dependent on the dropdown button
    /// the element may be either enabled or disabled.
    /// </summary>
    public class SplitButtonTemplate : RadSplitButton
    {
        private static Color DISABLEDCOLOR = Color.FromArgb(255, 85, 85, 85);
        private RadItem rememberDefaultItem;
        private String selectionPrefix  = ""; 
        private String selectionPostfix = "";
        private Boolean isEnabled = true;


        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="selectionPrefix">prefix beeing displayed in front of the value (to avoid seeing the element as a button)</param>
        /// <param name="selectionPostFix">same as prefix, but in the end of the text</param>
        public SplitButtonTemplate(String selectionPrefix = "", String selectionPostFix = "")
        {
            // The setters turn null into an empty string.
            SelectionTextItemPrefix = selectionPrefix;
            SelectionTextItemPostfix = selectionPostFix ;
            DropDownButtonElement.ActionButton.Padding = new Padding(5, 1, 1, 1);
            initBackColors();

            DropDownButtonElement.ActionButton.BorderElement.Width = 0;
            DropDownButtonElement.BorderElement.Width = 0;          
            // Link blue and underlined, so the control reads as a link rather than a button.
            // Enabled restores the same colour.
            DropDownButtonElement.ActionButton.ForeColor = Color.FromArgb(43, 152, 212);
            DropDownButtonElement.ActionButton.Font = new Font(DropDownButtonElement.ActionButton.Font, FontStyle.Underline);            
            DropDownButtonElement.ArrowPosition = DropDownButtonArrowPosition.Left;
            DropDownButtonElement.TextAlignment = ContentAlignment.MiddleLeft;
            // Cancelled while disabled, so no item can be picked then.
            DropDownButtonElement.DropDownOpening += (DropDownButtonElement_DropDownOpening);
          
            this.Cursor = Cursors.Hand;            

        }

        private void DropDownButtonElement_DropDownOpening(object sender, CancelEventArgs e)
        {
            e.Cancel = !isEnabled;
            
        }

        /// <summary>
        /// Hides the base Enabled. It only blocks the dropdown, greys the text and changes the
        /// cursor. The base control's own enabled state is left as it is.
        /// </summary>
        public Boolean Enabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
                if (isEnabled)
                {
                    // rememberDefaultItem changes only through the SelectedItem setter, so
                    // disabling does not lose the last choice.
                    DefaultItem = rememberDefaultItem;
                    DropDownButtonElement.ActionButton.ForeColor = Color.FromArgb(43, 152, 212);
                    this.Cursor = Cursors.Hand;
                }
                else
                {
                    DefaultItem = null;
                    // The setter ignores null, so the shown text and the remembered item stay as
                    // they were.
                    this.SelectedItem = null;
                    DropDownButtonElement.ActionButton.ForeColor = DISABLEDCOLOR;
                    this.Cursor = Cursors.Default;
                }
            }
        }
        
        /// <summary>
        /// we need to make this gray (empty) since we do not want to see, that we are dealing with a buttin,
        /// so we just try to get along with the picture
        /// </summary>
        private void initBackColors() {
            setBackColor(Color.White);            
            DropDownButtonElement.ArrowButton.Border.ForeColor = Color.FromArgb(219, 223, 230);            
        }

        public void setBackColor(Color col)
        {
            DropDownButtonElement.ActionButton.ButtonFillElement.BackColor = col;
            DropDownButtonElement.ActionButton.ButtonFillElement.BackColor2 = col;
            DropDownButtonElement.ActionButton.ButtonFillElement.BackColor3 = col;
            DropDownButtonElement.ActionButton.ButtonFillElement.BackColor4 = col;

            DropDownButtonElement.ButtonSeparator.BackColor = col;
            DropDownButtonElement.ButtonSeparator.BackColor2 = col;
            DropDownButtonElement.ButtonSeparator.BackColor3 = col;
            DropDownButtonElement.ButtonSeparator.BackColor4 = col;

            // Repeated here so that setBackColor alone also resets the arrow border.
            DropDownButtonElement.ArrowButton.Border.ForeColor = Color.FromArgb(219, 223, 230);
            DropDownButtonElement.ArrowButton.Fill.BackColor = col;
            DropDownButtonElement.ArrowButton.Fill.BackColor2 = col;
            DropDownButtonElement.ArrowButton.Fill.BackColor3 = col;
            DropDownButtonElement.ArrowButton.Fill.BackColor4 = col;

            
        }

        /// <summary>
        /// adds the item, if not existend
        /// </summary>
        /// <param name="item"></param>
        public void AddItem(RadMenuItem item)
        {
            // Adding an item already in the list is ignored. Removing the handler first keeps at
            // most one click handler per item.
            if (item != null && !this.Items.Contains(item))
            {
                item.Click -= item_Click;
                item.Click += item_Click;
                this.Items.Add(item);
            }
        }

        private void item_Click(object sender, EventArgs e)
        {
            this.SelectedItem = (RadMenuItem)sender;
        }

        /// <summary>
        /// selects the new item
        /// </summary>
        public RadMenuItem SelectedItem
        {
            // Set-only, and null is ignored. The text is prefix + item text + postfix; for example
            // "Show: " with "Stress" and "" gives "Show: Stress".
            set
            {
                if (value != null)
                {
                    DefaultItem = value;
                    rememberDefaultItem = DefaultItem;
                    Text = SelectionTextItemPrefix + value.Text + SelectionTextItemPostfix;
                }
            }
        }

        public String SelectionTextItemPrefix
        {
            get
            {
                return selectionPrefix;
            }
            set
            {
                selectionPrefix = value != null ? value : "";
            }
        }

        public String SelectionTextItemPostfix
        {
            get
            {
                return selectionPostfix;
            }
            set
            {
                selectionPostfix = value != null ? value : "";
            }
        }

        /// <summary>
        /// rename class so it prints content
        /// </summary>
        public override string ThemeClassName
        {
            // Themes are looked up by this name. Returning the base control's name lets this
            // subclass be styled like a plain RadSplitButton.
            get
            {
                return "Telerik.WinControls.UI.RadSplitButton";
            }
            set
            {
                base.ThemeClassName = value;
            }
        }
    }
}
