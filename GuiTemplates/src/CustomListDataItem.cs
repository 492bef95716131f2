using Telerik.WinControls.UI;

namespace GuiTemplates
{
    /// <summary>
    /// List entry with a check state. When its value is a CheckableListItem the check follows that
    /// item's Available flag, so a list of filters shows which ones are active.
    /// </summary>
    public class CustomListDataItem : RadListDataItem
    {
        private bool isChecked;

        public CustomListDataItem(string text, object value, bool isChecked) : base(text, value)
        {
            this.isChecked = isChecked;
        }

        public bool Checked
        {
            get
            {
                CheckableListItem checkable = Value as CheckableListItem;
                return checkable != null ? checkable.Available : isChecked;
            }
            set
            {
                CheckableListItem checkable = Value as CheckableListItem;
                if (checkable != null)
                {
                    checkable.Available = value;
                }
                isChecked = value;
            }
        }
    }
}
