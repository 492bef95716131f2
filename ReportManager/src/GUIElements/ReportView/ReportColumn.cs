/*
 * Extends the grid column with a collection key, which getColumnStateInfo uses to match saved
 * column state. Lowercase equals compares field name, header and visibility but not the key, and
 * it is separate from object.Equals.
 */
using ReportableInterface;
using System;
using Telerik.WinControls.UI;

namespace ReportManager.GUIElements.ReportView
{
    public class ReportColumn : GridViewDataColumn
    {
        private string collectionKey;

        public ReportColumn(string collectionKey, string fieldname, string header, bool visible)
        {
            this.collectionKey = collectionKey;
            this.FieldName = fieldname;
            this.HeaderText = header;
            this.IsVisible = visible;
        }

        public string getCollectionKey()
        {
            return this.collectionKey;
        }

        public bool equals(ReportColumn other)
        {
            return this.FieldName.Equals(other.FieldName) && this.HeaderText.Equals(other.HeaderText) && this.IsVisible.Equals(other.IsVisible);
        }

        public ReportValueType ValueType { get; set; }
    }
}
