/*
 * Holds the plotting items of one PlottingContext, each wrapped in a ContextSelectionMenuItem that
 * points back to this collection. AddItem creates the wrapper and then raises ContextMenuItemAdded
 * with it, and AddRange adds the items one by one without names. Enumerating yields the unwrapped
 * items in insertion order.
 */
using System.Collections;
using System.Collections.Generic;

namespace GuiTemplates
{
    public class PlottingItemCollection : IEnumerable<PlottingSelectionItem>
    {
        List<ContextSelectionMenuItem> items = new List<ContextSelectionMenuItem>();

        public event ContextMenuItemAddedEvent ContextMenuItemAdded;

        public readonly PlottingContext Context;

        public PlottingItemCollection(PlottingContext context)
        {
            this.Context = context;
        }

        internal List<ContextSelectionMenuItem> Items { get { return items; } }

        public void AddItem(PlottingSelectionItem item, string name = null)
        {
            ContextSelectionMenuItem nItem = new ContextSelectionMenuItem(item, this, name);
            // Duplicates are not checked, so adding the same item twice creates two menu items.
            items.Add(nItem);

            if(ContextMenuItemAdded != null)
            {
                ContextMenuItemAdded(this, new ContextMenuItemAddedArgs(nItem));
            }
        }


        public void AddRange(IEnumerable<PlottingSelectionItem> items)
        {
            foreach (var item in items)
            {
                AddItem(item);
            }
        }

        public IEnumerator<PlottingSelectionItem> GetEnumerator()
        {
            foreach (var item in items)
            {
                yield return item.PlottingSelectionItem;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
