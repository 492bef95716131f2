/*
 * Binds a string setting to a multiline tokenizing autocomplete box, so that the setting's text
 * follows the box's tokens. The constructor seeds the box from the property: delimiter, current
 * text, allowed choices and placeholder. It then hooks three handlers. Token validation rejects
 * duplicates and entries outside the allowed choices. Any change in the token collection rebuilds
 * the whole delimited string and writes it back through setValue. Text-block formatting greys
 * tokens while the box is read-only. Visibility and the reported value are taken from the wrapped
 * property.
 */
using GuiTemplates;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.Data;
using Telerik.WinControls.UI;

namespace PropertiesManagerNS.PropertyItems
{
    class StringAutofillPropertyItem : AbstractPropertyItem
    {
        private StringAutoFillProperty prop;
        private AutoCompleteBoxTemplate autocompleteBox = new AutoCompleteBoxTemplate();
        /// <summary>
        /// value is passed by ref but only read; the item keeps its own reference to the property.
        /// </summary>
        public StringAutofillPropertyItem(ref StringAutoFillProperty value, EnvironmentVariables.SoftwareVersionType softwareVersion, bool editable, string sortingKey) :
            base(value.getDescription(), softwareVersion, editable, sortingKey)
        {
            prop = value;
            autocompleteBox.Delimiter = prop.getDelimiter();
            autocompleteBox.Text = prop.get();
            autocompleteBox.AutoCompleteDataSource = value.getPossibleChoices();
            autocompleteBox.AutoCompleteMode = AutoCompleteMode.Suggest;
            // Triples the default height to make room for wrapped token lines.
            autocompleteBox.Height = autocompleteBox.Height * 3;
            autocompleteBox.NullText = value.NullText;
            autocompleteBox.WordWrap = true;
            autocompleteBox.Multiline = true;

            autocompleteBox.TokenValidating += AutocompleteBox_TokenValidating;
            // Listens to the token collection rather than the text, so the property is rewritten
            // whenever a token is added or removed.
            autocompleteBox.TextBoxElement.Items.CollectionChanged += Items_CollectionChanged;

            autocompleteBox.IsReadOnly = !editable;

            autocompleteBox.TextBlockFormatting += AutocompleteBox_TextBlockFormatting;
        }

        private void AutocompleteBox_TextBlockFormatting(object sender, TextBlockFormattingEventArgs e)
        {
            // Only tokenized blocks in read-only mode are restyled; plain text blocks and editable
            // mode keep the default look.
            if (autocompleteBox.IsReadOnly && e.TextBlock is TokenizedTextBlockElement)
            {
                ((TokenizedTextBlockElement)e.TextBlock).GradientStyle = GradientStyles.Solid;
                ((TokenizedTextBlockElement)e.TextBlock).BackColor = TemplateColors.BACKCOLOR;
                ((TokenizedTextBlockElement)e.TextBlock).ForeColor = System.Drawing.Color.Gray;
            }
        }

        /// <summary>
        /// Rebuilds the full value on each change, appending the delimiter after every token; e.g.
        /// tokens "a" and "b" with delimiter ';' give "a;b;".
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            String total = "";
            foreach (string str in autocompleteBox.Items.Select(x => x.Text))
            {
                total += str + autocompleteBox.Delimiter;
            }
            setValue(total);
        }

        private void AutocompleteBox_TokenValidating(object sender, TokenValidatingEventArgs e)
        {
            // Case-insensitive set of tokens already present, so "ABC" counts as a duplicate of
            // "abc".
            var names = new HashSet<string>(autocompleteBox.Items.Select(x => x.Text), StringComparer.OrdinalIgnoreCase);
            if (!string.IsNullOrEmpty(e.Text))
            {
                // Duplicates are checked first, then membership in the choice set, which compares
                // using whatever comparer that set was built with.
                if (names.Contains(e.Text))
                {
                    RadMessageBox.Show("A token with the name '" + e.Text + "' has already been added");
                    e.IsValidToken = false;
                }
                else if (!((HashSet<string>)autocompleteBox.AutoCompleteDataSource).Contains(e.Text)) //we are not using the "complete" part of autocomplete to supply the selections.This prevents ending up accidentally with a non supported entry selected.
                {
                    RadMessageBox.Show(this.autocompleteBox.FindForm(), "'" + e.Text + "' is not a valid selection", "Invalid Selection", MessageBoxButtons.OK, RadMessageIcon.Info);
                    e.IsValidToken = false;
                }
            }
            else
            {
                // Null or empty text is accepted without checks; non-empty text that is not
                // rejected keeps the event's default validity.
                e.IsValidToken = true;
            }
        }

        private void setValue(String newValue)
        {
            // Trim removes only whitespace, so a trailing non-whitespace delimiter stays in the
            // stored value, as in "a;b;".
            newValue = newValue.Trim();
            prop.set(newValue);
        }

        /// <summary>
        /// Setting the field to null after disposal turns later Dispose calls into no-ops.
        /// </summary>
        public override void Dispose()
        {
            if (autocompleteBox != null)
            {
                autocompleteBox.Dispose();
                autocompleteBox = null;
            }
        }

        public override object get()
        {
            return prop.get();
        }

        public override Control getControlElement()
        {
            return autocompleteBox;
        }

        /// <summary>
        /// Visibility depends on the property for the given version, not on the editable flag.
        /// </summary>
        public override bool visible(EnvironmentVariables.SoftwareVersionType softwareVersion)
        {
            return prop.show(softwareVersion);
        }
    }
}
