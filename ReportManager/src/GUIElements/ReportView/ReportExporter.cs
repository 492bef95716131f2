/*
 * Wires a Telerik tree node editor to parameter nodes. BeginEdit loads the node's allowed choices
 * into the auto-complete list and shows its current values as one semicolon-joined string. After
 * each edit, the token list is written back to the node, keeping only listed choices.
 * CustomFilterTree reuses its base tree's theme and exposes an event that export windows can
 * handle when a parameter selection changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ReportableInterface;
using ReportManager.GUIElements.Export;
using ReportManager.ReportAttributes;
using Telerik.WinControls.UI;

namespace ReportManager.GUIElements.ReportView
{
    /// <summary>
    /// Custom control to replace the editor implementation on Radtreeview nodes.
    /// We need this to fire a event every time an item is added to the AutoCompleteBox
    /// </summary>
    public class ParameterNodeCustomEditMask : GuiTemplates.CustomRadTreeNodeEditor.CustomRadTreeNodeEditor
    {
        /// <summary>
        /// Override Function
        /// </summary>
        /// <returns></returns>
        public override bool EndEdit()
        {
            return base.EndEdit();
        }

        /// <summary>
        /// Rebuilds the whole value list from the current tokens on every change, dropping anything
        /// typed that is not a known choice: with choices {A, B} and tokens A and X, ParameterValue
        /// becomes [A].
        /// </summary>
        void Items_CollectionChanged(object sender, Telerik.WinControls.Data.NotifyCollectionChangedEventArgs e)
        {
            TreeNodeElement elem = this.OwnerElement as TreeNodeElement;
            List<string> values = new List<string>();
            foreach (RadTokenizedTextItem item in EditorElement.AutoCompleteBox.Items)
            {
                if (choices.Contains(item.Text))
                    values.Add(item.Text);
            }
            if (elem.Data is ParameterNode)
                ((ParameterNode)elem.Data).ParameterValue = values;
        }


        HashSet<String> choices;
        /// <summary>
        /// Override function
        /// </summary>
        /// <returns></returns>
        public override void BeginEdit()
        {
            base.BeginEdit();
            // Detached first so that clearing the text and reloading tokens below cannot run the
            // handler and overwrite the node's stored value.
            EditorElement.AutoCompleteBox.Items.CollectionChanged -= Items_CollectionChanged;
            // An empty set keeps the handler's Contains call working when the owner's data is not
            // a ParameterNode.
            this.choices = new HashSet<string>();
            TextBoxEditorElement.Text = String.Empty;
            EditorElement.AutoCompleteBox.Text = String.Empty;
            
            TreeNodeElement elem = this.OwnerElement as TreeNodeElement;
            EditorElement.AutoCompleteBox.BindingContext = new BindingContext();
            if (elem.Data is ParameterNode)
            {
                this.choices = ((ParameterNode)elem.Data).getChoices();
                RadListDataItemCollection items = EditorElement.AutoCompleteBox.AutoCompleteItems;
                items.Clear();
                foreach (String item in this.choices)
                {
                    items.Add(new RadListDataItem(item, item));
                }
                // Joins the stored values with ";", so [A, B] shows as "A;B"; a null or empty list
                // leaves the text empty.
                String valueString = String.Empty;
                if (((ParameterNode)elem.Data).ParameterValue != null)
                {
                    foreach (String item in ((ParameterNode)elem.Data).ParameterValue)
                    {
                        if (String.IsNullOrEmpty(valueString))
                        {
                            valueString = item;
                        }
                        else
                        {
                            valueString = valueString + ";" + item;
                        }
                    }
                }
                TextBoxEditorElement.Text = valueString;
            }

            // Removing before adding leaves exactly one subscription, however many times editing
            // begins.
            EditorElement.AutoCompleteBox.Items.CollectionChanged -= Items_CollectionChanged;
            EditorElement.AutoCompleteBox.Items.CollectionChanged += Items_CollectionChanged;

        }
    }
    /// <summary>
    /// Custom treeview implementation
    /// </summary>
    public class CustomFilterTree : Telerik.WinControls.UI.RadTreeView
    {

        /// <summary>
        /// Event Handler used to tell export windows that their parameterized filter selection changed.
        /// </summary>
        public event EventHandler ParameterChanged;

        /// <summary>
        /// Override for ParameterNodeEditor 
        /// </summary>
        public override string ThemeClassName
        {
            // Reports the base class's full name so this subclass is styled by the theme
            // registered for the standard tree view.
            get { return this.GetType().BaseType.FullName; }
            set { base.ThemeClassName = value; }
        }

        /// <summary>
        /// Trigger call back
        /// </summary>
        /// <param name="sender"></param>
        public void OnParameterChanged(object sender)
        {
            // Raised with null event arguments, so handlers must not read e.
            if (this.ParameterChanged != null)
                this.ParameterChanged(sender, null);
        }

    }
}
