/*
 * Wraps a PlottingSelectionItem in a checkable Telerik menu item and records the
 * PlottingItemCollection it belongs to. The caption is the optional name argument or, when that is
 * null, the item's getName() result. Each click toggles the checked state.
 */
using System;
using Telerik.WinControls.UI;

namespace GuiTemplates
{
    public class ContextSelectionMenuItem : RadMenuItem
    {

        PlottingSelectionItem plottingItem = null;

        public readonly PlottingItemCollection ParentCollection;

        public ContextSelectionMenuItem(PlottingSelectionItem selectionItem, PlottingItemCollection parentCollection, string name = null)
        {
            ParentCollection = parentCollection;
            plottingItem = selectionItem;
            base.CheckOnClick = true;
            if(name != null)
            {
                this.Text = name;
            }
            else
            {
                // With no name given, selectionItem must be non-null because its getName()
                // supplies the caption.
                this.Text = selectionItem.getName();
            }
        }
        public PlottingSelectionItem PlottingSelectionItem {
            get
            {
                return plottingItem;
            }
        }

        /// <summary>
        /// Reporting RadMenuItem makes Telerik themes style this subclass like an ordinary menu
        /// item.
        /// </summary>
        protected override Type ThemeEffectiveType
        {
            get
            {
                return typeof(RadMenuItem);
            }
        }
    }
}
