/*
 * Pairs a reportable value's metadata with the header text that the export shows for that column.
 */
using ReportManager.ReportAttributes;
using System;

namespace ReportManager.GUIElements.Export
{
    public class UserSelectedColumn
    {
        public UserSelectedColumn(ReportableValue attribute, String header)
        {
            this.Attribute = attribute;
            this.Header = header;
        }

        public ReportableValue Attribute { get; set; }

        public String Header { get; set; }

    }
}
