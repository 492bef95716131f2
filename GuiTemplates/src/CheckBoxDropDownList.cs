using Telerik.WinControls.UI;

namespace GuiTemplates
{
    /// <summary>
    /// Drop-down list that shows a check box in front of every CustomListDataItem, ticked while
    /// the item is checked; other items are shown as they are.
    /// </summary>
    public class CheckBoxDropDownList : RadDropDownList
    {
        public CheckBoxDropDownList()
        {
            this.DropDownListElement.ListElement.VisualItemFormatting += ListElement_VisualItemFormatting;
        }

        private void ListElement_VisualItemFormatting(object sender, VisualItemFormattingEventArgs e)
        {
            CustomListDataItem item = e.VisualItem.Data as CustomListDataItem;
            if (item != null)
            {
                e.VisualItem.Text = (item.Checked ? "\u2611 " : "\u2610 ") + item.Text;
            }
        }
    }
}
