/*
 * Auto-complete box where Enter appends a ';' separator after the current entries, and
 * existsInRepository checks a candidate against the suggestion list and can add it.
 */
using System;
using Telerik.WinControls.UI;
using System.Windows.Forms;

namespace GuiTemplates
{
    public class AutoCompleteBoxTemplate : RadAutoCompleteBox
    {
        public AutoCompleteBoxTemplate()
        {
            this.KeyDown += AutoCompleteBoxTemplate_KeyDown;
        }

        private void AutoCompleteBoxTemplate_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                // Split always returns at least one element, even for empty text, so every Enter
                // moves the caret to the end and appends ';'.
                string[] entryParts = this.Text.Split(';');

                if (entryParts.Length > 0)
                {
                    string current = entryParts[entryParts.Length - 1];
                    base.CaretIndex = this.Text.Length;
                    this.Text += ";";
                }
            }
        }

        /// <summary>
        /// Match is exact and case-sensitive on item Text; a missing candidate is added with the
        /// same text and value when asked, but the call still returns false.
        /// </summary>
        public bool existsInRepository(string candidate, bool addIfNotPresent)
        {
            foreach (var item in this.AutoCompleteItems)
            {
                if (item.Text.Equals(candidate))
                    return true;
            }
            if (addIfNotPresent)
                this.AutoCompleteItems.Add(new RadListDataItem(candidate, candidate));
            return false;
        }
    }
}
