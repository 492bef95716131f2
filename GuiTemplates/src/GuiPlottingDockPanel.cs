/*
 * Shows plots for the selected object, grouped by the object's runtime type. Callers register a
 * context per type with addNewContext<T> and fill the returned PlottingItemCollection; each menu
 * item it reports through ContextMenuItemAdded gets its Click routed to ContextMenuItem_Click.
 * setSelection looks up the context by the object's type name, and initContext shows that
 * context's dock panel and rebuilds the "Add Plot" menu. setSelection then asks each checked,
 * enabled item for a panel and hosts it in a DocumentTabStrip cached in the context's PanelStock.
 * Toggling a menu item updates CurrentlySelected and replays the last selection through refresh,
 * while showEmptyPanel swaps in a message panel whenever no plot is produced.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Telerik.WinControls;
using Telerik.WinControls.UI.Docking;
using EnvironmentVariables;

namespace GuiTemplates {
    public partial class GuiPlottingDockPanel : UserControl {
        /// <summary>
        /// Compared with each item's MinimumSoftwareVersion in initContext to decide which items
        /// reach the Add Plot menu.
        /// </summary>
        private SoftwareVersionType currentSoftwareVersion = SoftwareVersionType.NONE;
        private RadMenu selectionPanel;
        private RadPanel mainPanel;
        /// <summary>
        /// Keyed by Type.ToString() of the registered type, so an object only matches a context
        /// registered for its exact runtime type, not for a base type.
        /// </summary>
        private Dictionary<string, PlottingContext> plottingContexts = new Dictionary<string, PlottingContext>();
        private RadMenuItem addPlotMenu = new RadMenuItem("Add Plot");
        /// <summary>
        /// Context of the last selected object whose type had a context; a later object with no
        /// context leaves it unchanged.
        /// </summary>
        private PlottingContext selectedContext = null;
        private RadLabel emptyMessage = new RadLabel();
        /// <summary>
        /// Holds emptyMessage and takes mainPanel's place in Controls while there is nothing to
        /// plot.
        /// </summary>
        private RadPanel emptyPanel = new RadPanel();
        /// <summary>
        /// Set by initContext, which setSelection only reaches for types with a context; refresh
        /// replays it, and its type decides whether the Add Plot menu is cleared.
        /// </summary>
        private object lastSelectedObject = null;

        public GuiPlottingDockPanel(SoftwareVersionType currentSoftwareVersion) {
            this.InitializeComponent();
            this.currentSoftwareVersion = currentSoftwareVersion;
            this.selectionPanel.Items.Add(this.addPlotMenu);

            this.setMessageToDefault();
            this.emptyMessage.AutoSize = false;
            this.emptyMessage.Dock = DockStyle.Fill;
            emptyMessage.TextAlignment = ContentAlignment.MiddleCenter;
            emptyPanel.PanelElement.PanelBorder.Width = 1.0f;
            emptyPanel.PanelElement.PanelBorder.ForeColor = TemplateColors.BORDER_DARK;
            emptyPanel.Dock = DockStyle.Fill;
            emptyPanel.Padding = new Padding(1);
            emptyPanel.Controls.Add(emptyMessage);
            // InitializeComponent added mainPanel, so this swaps it for emptyPanel and the control
            // starts out showing the message; emptyMessage must already be inside emptyPanel at
            // this point.
            this.showEmptyPanel(true);
        }

        public string EmptyMessage { get { return this.emptyMessage.Text; }
            set { this.emptyMessage.Text = value; } }

        public Color MessageColor { set { this.emptyMessage.ForeColor = value; } }

        /// <summary>
        /// Callers can change the text and colour through EmptyMessage and MessageColor; this puts
        /// both back.
        /// </summary>
        public void setMessageToDefault() { this.EmptyMessage = "No data to display."; this.MessageColor = Color.Black; }

        /// <summary>
        /// Calling again with the same T returns the existing collection without subscribing a
        /// second time. For example, two calls with the same type give one context and one handler.
        /// </summary>
        public PlottingItemCollection addNewContext<T>() {
            string contextKey = typeof(T).ToString();

            if (!this.plottingContexts.ContainsKey(contextKey)) {
                this.plottingContexts[contextKey] = new PlottingContext(contextKey);
                this.plottingContexts[contextKey].ItemCollection.ContextMenuItemAdded += ItemCollection_ContextMenuItemAdded;
            }
            return this.plottingContexts[contextKey].ItemCollection;
        }

        /// <summary>
        /// Raised by any registered collection when an item is added, so every menu item, whatever
        /// its context, ends up with the same click handler.
        /// </summary>
        private void ItemCollection_ContextMenuItemAdded(object sender, ContextMenuItemAddedArgs e) {
            e.ContextMenuItem.Click -= ContextMenuItem_Click; //Failsafe in case event is attached multiple times.
            e.ContextMenuItem.Click += ContextMenuItem_Click; 
        }
        
        /// <summary>
        /// Checked adds the item to its context's CurrentlySelected; unchecked removes it and drops
        /// its cached strip. Then refresh redraws from the last selected object.
        /// </summary>
        private void ContextMenuItem_Click(object sender, EventArgs e) {
            ContextSelectionMenuItem clickedItem = (ContextSelectionMenuItem)sender;
            if (clickedItem.IsChecked) {
                clickedItem.ParentCollection.Context.CurrentlySelected.Add(clickedItem.PlottingSelectionItem);
            } else {
                clickedItem.ParentCollection.Context.CurrentlySelected.Remove(clickedItem.PlottingSelectionItem);

                if (clickedItem.ParentCollection.Context.PanelStock.ContainsKey(clickedItem.PlottingSelectionItem)) {
                    // Clearing first detaches the placeholder window holding the plot, so
                    // disposing the strip does not also dispose the panel the plotting item owns,
                    // since WinForms disposes child controls with their parent.
                    clickedItem.ParentCollection.Context.PanelStock[clickedItem.PlottingSelectionItem].Controls.Clear();
                    clickedItem.ParentCollection.Context.PanelStock[clickedItem.PlottingSelectionItem].Dispose();
                    // Makes the next setSelection rebuild the split layout without this strip even
                    // when no new panel appears.
                    clickedItem.ParentCollection.Context.NeedsRefresh = true;
                    clickedItem.ParentCollection.Context.PanelStock.Remove(clickedItem.PlottingSelectionItem);
                }
            }
            refresh();
        }

        /// <summary>
        /// Does nothing until an object with a registered context has been selected.
        /// </summary>
        public void refresh() {
            setSelection(this.lastSelectedObject);
        }

        public void setSelection(object selectedObject) {
            if (selectedObject != null) {
                // Aborts every item of the previous context before the new object's type is even
                // looked up.
                this.unselectLastSelection();

                string contextKey = selectedObject.GetType().ToString();
                if (this.plottingContexts.ContainsKey(contextKey)) {
                    this.initContext(selectedObject);

                    // True only when an item produced a panel but has no strip in PanelStock yet;
                    // together with NeedsRefresh it decides whether the strips are rebuilt or
                    // reused.
                    bool newPanelsCreated = false;
                    Dictionary<PlottingSelectionItem, RadPanel> newPanels = new Dictionary<PlottingSelectionItem, RadPanel>();
                    foreach (ContextSelectionMenuItem menuItem in this.selectedContext.ItemCollection.Items) {
                        if (menuItem != null) {
                            // The ContainsKey test builds a panel only once per
                            // PlottingSelectionItem even if the collection lists it twice.
                            if (this.selectedContext.CurrentlySelected.Contains(menuItem.PlottingSelectionItem) &&
                                !newPanels.ContainsKey(menuItem.PlottingSelectionItem)) {
                                RadPanel newPanel = this.buildPlotPanel(menuItem, selectedObject);
                                if (newPanel != null) {
                                    newPanels[menuItem.PlottingSelectionItem] = newPanel;

                                    if (!this.selectedContext.PanelStock.ContainsKey(menuItem.PlottingSelectionItem)) {
                                        newPanelsCreated = true;
                                    }
                                }
                            } 
                        }
                    }
                    // Zero panels switches to the message panel, and one or more panels switch
                    // back to mainPanel.
                    this.showEmptyPanel(newPanels.Count == 0);

                    // Example: two plots shown, and the user checks a third. The third has no
                    // strip, so all three get new strips, and the two old ones are collected for
                    // disposal. Selecting another object with the same plots skips this block and
                    // only the plot contents below are swapped.
                    if (newPanelsCreated || this.selectedContext.NeedsRefresh) {
                        List<SplitPanel> splitPanels = new List<SplitPanel>();
                        List<Control> oldStrips = new List<Control>();
                        foreach (KeyValuePair<PlottingSelectionItem, RadPanel> panelPair in newPanels) {

                            DocumentTabStrip documentTabStrip = this.newDocumentTabStrip();
                            // The placeholder window's Tag holds the matching Add Plot menu item,
                            // or null if that menu doesn't contain it.
                            documentTabStrip.Controls[0].Tag = this.findContextMenuItem(panelPair.Key);
                            if (this.selectedContext.PanelStock.ContainsKey(panelPair.Key)) {
                                oldStrips.Add(this.selectedContext.PanelStock[panelPair.Key]);
                            }
                            this.selectedContext.PanelStock[panelPair.Key] = documentTabStrip;
                            splitPanels.Add(documentTabStrip);
                        }
                        this.selectedContext.SplitPanel.setSplitPanels(splitPanels);
                        // Old strips are cleared and disposed only after setSplitPanels has
                        // received the new list. Clearing first keeps the item-owned plot panels
                        // from being disposed with them.
                        foreach (Control oldStrip in oldStrips) {
                            oldStrip.Controls.Clear();
                            oldStrip.Dispose();
                        }
                        this.selectedContext.NeedsRefresh = false;
                    }

                    // Controls[0] is the placeholder DocumentWindow that newDocumentTabStrip adds
                    // first. The previous plot is only taken out: the plotting items own their
                    // panels and may hand them out again.
                    foreach (KeyValuePair<PlottingSelectionItem, RadPanel> panelPair in newPanels) {
                        // Every key in newPanels has a strip here: either the rebuild above added
                        // one, or newPanelsCreated stayed false because one already existed.
                        Control plotHost = this.selectedContext.PanelStock[panelPair.Key].Controls[0];
                        plotHost.Controls.Clear();
                        plotHost.Controls.Add(panelPair.Value);
                    }
                    
                }
            }
        }

        /// <summary>
        /// Compares by reference against the items currently in addPlotMenu, so an item hidden by
        /// the version check gives null.
        /// </summary>
        private ContextSelectionMenuItem findContextMenuItem(PlottingSelectionItem plottingItem) {
            foreach (ContextSelectionMenuItem menuItem in this.addPlotMenu.Items) {
                if (menuItem.PlottingSelectionItem == plottingItem) {
                    return menuItem;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Returns null for a missing, disabled or unchecked item, or when getPanel throws, in
        /// which case the exception is only written to the console.
        /// </summary>
        private RadPanel buildPlotPanel(ContextSelectionMenuItem item, object selectedObject) {
            RadPanel plotPanel = null;
            if (item != null &&
                item.PlottingSelectionItem != null &&
                item.Enabled && item.IsChecked) {
                try {
                    plotPanel = item.PlottingSelectionItem.getPanel(selectedObject);
                } catch (Exception e) {
                    Console.WriteLine(e.ToString());
                }
                if (plotPanel != null) {
                    plotPanel.Dock = DockStyle.Fill;
                }
            }
            return plotPanel;
        }

        /// <summary>
        /// Dock panels of other contexts stay in mainPanel and are only hidden, so switching back
        /// to a type shows its existing layout again.
        /// </summary>
        protected void initContext(object selectedObject) {
            if (selectedObject != null) {
                string contextKey = selectedObject.GetType().ToString();
                if (this.plottingContexts.ContainsKey(contextKey)) {
                    PlottingContext curContext = this.plottingContexts[contextKey];
                    if ((this.selectedContext != null) && (this.selectedContext != curContext)) {
                        if (this.mainPanel.Controls.Contains(this.selectedContext.DockPanel)) {
                            this.selectedContext.DockPanel.Visible = false;
                        }
                    }
                    this.selectedContext = this.plottingContexts[contextKey];
                    // Enabled flags are refreshed for this object before the menu is rebuilt and
                    // before buildPlotPanel reads them.
                    this.checkPlottingLists(contextKey, selectedObject);

                    if (!this.mainPanel.Controls.Contains(this.selectedContext.DockPanel)) {
                        this.mainPanel.Controls.Add(this.selectedContext.DockPanel);
                    } else {
                        this.selectedContext.DockPanel.Visible = true;
                    }

                    // Compares types, not versions: true on the first selection or when the type
                    // differs from the last object's. Selecting two objects of type A keeps the
                    // menu; moving from A to B clears A's items before B's are added.
                    bool softwareChanged = this.lastSelectedObject == null || !this.lastSelectedObject.GetType().Equals(selectedObject.GetType());
                    if (softwareChanged) {
                        this.addPlotMenu.Items.Clear();
                    }
                    foreach (ContextSelectionMenuItem menuItem in this.selectedContext.ItemCollection.Items) {
                        // Items whose minimum version is above currentSoftwareVersion never enter
                        // the menu, and Contains keeps an item from being added twice.
                        if (this.currentSoftwareVersion >= menuItem.PlottingSelectionItem.MinimumSoftwareVersion &&
                            !this.addPlotMenu.Items.Contains(menuItem)) {
                            this.addPlotMenu.Items.Add(menuItem);
                        }
                    }
                }
                this.lastSelectedObject = selectedObject;
            }
        }

        /// <summary>
        /// Enabled comes from showItem for this object; an item whose showItem throws is logged and
        /// disabled instead of stopping the loop.
        /// </summary>
        protected void checkPlottingLists(string key, object selectedObject) {
            foreach (ContextSelectionMenuItem plottingItem in this.selectedContext.ItemCollection.Items) {
                try {
                    plottingItem.Enabled = plottingItem.PlottingSelectionItem.showItem(selectedObject);
                } catch (Exception e) {
                    Console.WriteLine(e.ToString());
                    plottingItem.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Calls abort on every item of the current context, whether or not it was displayed, and
        /// only once something has been selected.
        /// </summary>
        private void unselectLastSelection() {
            if((this.lastSelectedObject != null) && (this.selectedContext != null)) {
                foreach (ContextSelectionMenuItem plottingItem in this.selectedContext.ItemCollection.Items) {
                    plottingItem.PlottingSelectionItem.abort();
                }
            }
        }

        /// <summary>
        /// The strip starts with one placeholder DocumentWindow at index 0; setSelection later puts
        /// the plot inside it and tags it with the menu item.
        /// </summary>
        private DocumentTabStrip newDocumentTabStrip() {
            DocumentWindow dummyWindow = new Telerik.WinControls.UI.Docking.DocumentWindow();
            DocumentTabStrip dockingStrip = new DocumentTabStrip();
            dockingStrip.CanUpdateChildIndex = true;

            dummyWindow.Location = new System.Drawing.Point(6, 29);
            dummyWindow.PreviousDockState = DockState.Docked;
            dummyWindow.Size = new Size(283, 67);

            dockingStrip.Controls.Add(dummyWindow);
            dockingStrip.Padding = new System.Windows.Forms.Padding(1, 1, 1, 2);
            dockingStrip.Location = new System.Drawing.Point(0, 0);
            dockingStrip.RootElement.MinSize = new Size(25, 25);
            dockingStrip.SelectedIndex = 0;
            dockingStrip.Size = new Size(295, 102);
            dockingStrip.TabIndex = 0;
            dockingStrip.TabStop = false;
            return dockingStrip;
        }

        private ToolTabStrip newToolTabStrip() {
            ToolWindow dummyToolWindow = new ToolWindow();
            ToolTabStrip dockingStrip = new ToolTabStrip();
            dockingStrip.CanUpdateChildIndex = true;
            dockingStrip.Controls.Add(dummyToolWindow);
            dockingStrip.Location = new System.Drawing.Point(5, 155);
            dockingStrip.RootElement.MinSize = new System.Drawing.Size(0, 0);
            dockingStrip.SelectedIndex = 0;
            dockingStrip.Size = new System.Drawing.Size(703, 200);
            dockingStrip.TabIndex = 1;
            dockingStrip.TabStop = false;
            dockingStrip.Padding = new System.Windows.Forms.Padding(1);

            dummyToolWindow.Caption = null;
            dummyToolWindow.Location = new System.Drawing.Point(1, 24);
            dummyToolWindow.PreviousDockState = DockState.Docked;
            dummyToolWindow.Size = new System.Drawing.Size(701, 174);
            return dockingStrip;
        }

        /// <summary>
        /// No-op when the requested state is already shown. selectionPanel is removed and re-added
        /// last, matching InitializeComponent's add order, so the top-docked menu is laid out
        /// before the fill panel takes the remaining space.
        /// </summary>
        private void showEmptyPanel(bool show) {
            if (this.Controls.Contains(this.mainPanel) && show) {
                this.Controls.Remove(this.mainPanel);
                this.Controls.Remove(this.selectionPanel);
                this.Controls.Add(this.emptyPanel);
                this.Controls.Add(this.selectionPanel);
                return;
            }
            if (this.Controls.Contains(this.emptyPanel) && !show) {
                this.Controls.Remove(this.emptyPanel);
                this.Controls.Remove(this.selectionPanel);
                this.Controls.Add(this.mainPanel);
                this.Controls.Add(this.selectionPanel);
            }
        }

        public void close() {
        }
    }
}
