/*
 * Event data that hands the newly created ContextSelectionMenuItem to handlers of
 * PlottingItemCollection's item-added event.
 */
using System;

namespace GuiTemplates
{
    public class ContextMenuItemAddedArgs : EventArgs {
        public readonly ContextSelectionMenuItem ContextMenuItem;

        public ContextMenuItemAddedArgs(ContextSelectionMenuItem newItem)
        {
            this.ContextMenuItem = newItem;
        }
    }
}
