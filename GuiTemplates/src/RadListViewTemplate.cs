using System.Drawing;
using Telerik.WinControls.UI;

namespace GuiTemplates
{
    /// <summary>
    /// White list view whose items the user can neither rename nor delete in place.
    /// </summary>
    public class RadListViewTemplate : RadListView
    {
        public RadListViewTemplate()
        {
            this.BackColor = Color.White;
            this.AllowEdit = false;
            this.AllowRemove = false;
        }
    }
}
