/*
 * A tree node editor whose editing surface is an autocomplete box instead of the usual text box.
 * CustomRadTreeNodeEditor creates the custom element, and that element swaps out its text box item
 * once it is loaded. AutoCompleteBox stays null until OnLoaded has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.UI;

namespace GuiTemplates.CustomRadTreeNodeEditor
{
    public class CustomRadTreeViewEditorElement : BaseTextBoxEditorElement
    {
        RadDropDownListElement dropDownList;
        RadAutoCompleteBoxElement autoCompleteBox;

        public RadAutoCompleteBoxElement AutoCompleteBox => autoCompleteBox;

        protected override void OnLoaded()
        {
            base.OnLoaded();
            // After the swap the text box item is no longer a child, so a repeated OnLoaded leaves
            // the existing autocomplete box in place.
            if (this.Children.Contains(this.TextBoxItem))
            {
                this.TextBoxItem.Enabled = false;
                this.TextBoxItem.UseDefaultDisabledPaint = false;
                autoCompleteBox = new RadAutoCompleteBoxElement();
                this.ShowBorder = false;
                this.Padding = new Padding(0);

                this.Children.Add(autoCompleteBox);
                this.Children.Remove(this.TextBoxItem);
            }
        }
    }

    public class CustomRadTreeNodeEditor : BaseTextBoxEditor
    {
        protected override RadElement CreateEditorElement()
        {
            return new CustomRadTreeViewEditorElement();
        }

        public new CustomRadTreeViewEditorElement EditorElement
        {
            get
            {
                // The cast yields null if the base editor element is not the custom type.
                return base.EditorElement as CustomRadTreeViewEditorElement;
            }
        }
    }

}
