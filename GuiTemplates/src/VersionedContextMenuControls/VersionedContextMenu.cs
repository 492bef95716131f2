using System.Windows.Forms;
using EnvironmentVariables;
using Telerik.WinControls.UI;

namespace GuiTemplates.VersionedContextMenuControls
{
    /// <summary>
    /// Context menu for one software version: it takes only the entries that version may use,
    /// and it runs an entry when its keyboard shortcut is pressed.
    /// </summary>
    public class VersionedContextMenu : RadContextMenu
    {
        private readonly SoftwareVersionType version;

        public VersionedContextMenu(SoftwareVersionType version)
        {
            this.version = version;
        }

        /// <summary>
        /// Adds the entry at the index (at the end for -1 or an index past the end) if this menu's
        /// version may use it; false if it was left out.
        /// </summary>
        public bool TryAdd(VersionedMenuItem item, int index = -1)
        {
            if (!item.isAvailableFor(version))
            {
                return false;
            }
            if (index < 0 || index > Items.Count)
            {
                Items.Add(item);
            }
            else
            {
                Items.Insert(index, item);
            }
            return true;
        }

        /// <summary>
        /// Clicks the first enabled entry of the menu whose shortcut was pressed and that the
        /// given version may use; true if one was clicked.
        /// </summary>
        public bool TryButtonClick(KeyEventArgs e, SoftwareVersionType version)
        {
            foreach (RadItem item in Items)
            {
                VersionedMenuItem versioned = item as VersionedMenuItem;
                if (versioned != null && versioned.Enabled && versioned.isAvailableFor(version) && versioned.matchesShortcut(e))
                {
                    versioned.PerformClick();
                    e.Handled = true;
                    return true;
                }
            }
            return false;
        }
    }
}
