/*
 * Groups the plotting items and the docking UI that shows them under one string key. A RadDock
 * holds a DocumentContainer sized to fill, which in turn hosts a RecursiveAutoSplitContainer that
 * splits horizontally. The constructor wires these parts together and creates an item collection
 * bound back to this context. PanelStock and CurrentlySelected both start empty.
 */
using Telerik.WinControls.UI.Docking;
using Telerik.WinControls.UI;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GuiTemplates
{
    public class PlottingContext
    {
        public readonly string Key;
        public readonly PlottingItemCollection ItemCollection;
        public readonly RadDock DockPanel;
        public readonly DocumentContainer DocumentContainer;
        public readonly Dictionary<PlottingSelectionItem, DocumentTabStrip> PanelStock;
        public readonly HashSet<PlottingSelectionItem> CurrentlySelected = new HashSet<PlottingSelectionItem>();
        public bool NeedsRefresh;
        public readonly RecursiveAutoSplitContainer SplitPanel = new RecursiveAutoSplitContainer(Orientation.Horizontal, new Padding(1));
        public PlottingContext(string key)
        {
            Key = key;
            ItemCollection = new PlottingItemCollection(this);
            DockPanel = new RadDock();
            DocumentContainer = new DocumentContainer(DockPanel);
            DocumentContainer.SizeInfo.SizeMode = SplitPanelSizeMode.Fill;
            this.DockPanel.DockWindowClosing += DockPanel_DockWindowClosing;
            DockPanel.Controls.Add(DocumentContainer);
            DockPanel.Dock = DockStyle.Fill;
            this.SplitPanel.Dock = DockStyle.Fill;
            this.DocumentContainer.Controls.Add(SplitPanel);
            PanelStock = new Dictionary<PlottingSelectionItem, DocumentTabStrip>();
        }

        /// <summary>
        /// Closing a window whose Tag is a ContextSelectionMenuItem is cancelled and replaced by a
        /// click on that item, which toggles its checked state because of CheckOnClick and runs its
        /// click handlers. Windows without such a Tag close normally.
        /// </summary>
        private void DockPanel_DockWindowClosing(object sender, DockWindowCancelEventArgs e)
        {
            if(e.NewWindow.Tag != null && e.NewWindow.Tag is ContextSelectionMenuItem)
            {
                e.Cancel = true;
                ((ContextSelectionMenuItem)(e.NewWindow.Tag)).PerformClick();
            }
        }

        /// <summary>
        /// Returns the key, so wherever ToString is used the context shows as its key.
        /// </summary>
        public override string ToString()
        {
            return Key;
        }
    }
}
