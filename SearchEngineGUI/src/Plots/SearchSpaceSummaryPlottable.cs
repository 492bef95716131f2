/*
 * Shows a superrun's search space parameters in a two-column grid with a "Save As..." link beneath
 * it, and can write those rows to a tab-separated file. The constructor builds the grid, link and
 * panel once and wires up their events. doGetPanel rebinds the grid to
 * MetaData.getSearchSpaceMetaData for the given node and returns that same panel on every call,
 * and doRefresh reruns it for selectedNode. The export handler reads the list currently bound to
 * the grid rather than asking for the metadata again, so the file holds exactly the rows last
 * shown.
 */
using System;
using System.Collections.Generic;
using Telerik.WinControls.UI;
using GuiTemplates;
using SearchEngineProcessLayer.RawFileAccess;
using System.Windows.Forms;
using SearchEngine_GUI.NodeObjects;
using System.IO;
using CustomDataStructures;
using Telerik.WinControls;
namespace SearchEngine_GUI.Plots
{
    public class SearchSpaceSummaryPlottable : AbstractPlottable
    {
        /// <summary>
        /// The grid is bound to a List of MetaParameter, and its DataSource is also where the
        /// exported rows come from.
        /// </summary>
        private GridViewTemplate searchSpaceSummaryInfoGrid = new GridViewTemplate();
        private LinkLabelTemplate exportLink = new LinkLabelTemplate("Save As...");
        private NoInternalBordersPanel infoPanel = new NoInternalBordersPanel();
        /// <summary>
        /// Holds the vertical scroll offset, saved before the grid is rebound and restored after,
        /// so a refresh keeps the user's place in the list.
        /// </summary>
        private int gridScrollPosition;

        public SearchSpaceSummaryPlottable()
        {
            searchSpaceSummaryInfoGrid.Dock = DockStyle.Fill;
            searchSpaceSummaryInfoGrid.GridViewElement.BorderWidth = 0;
            searchSpaceSummaryInfoGrid.GridViewElement.GroupPanelElement.DrawBorder = false;
            // Each handler is removed before it is added, which keeps one subscription per event,
            // so each formatting or tooltip event runs the handler once.
            searchSpaceSummaryInfoGrid.ViewCellFormatting -= new CellFormattingEventHandler(searchSpaceSummaryInfoGrid_ViewCellFormatting);
            searchSpaceSummaryInfoGrid.ViewCellFormatting += new CellFormattingEventHandler(searchSpaceSummaryInfoGrid_ViewCellFormatting);
            searchSpaceSummaryInfoGrid.CellFormatting -= new CellFormattingEventHandler(searchSpaceSummaryInfoGrid_CellFormatting);
            searchSpaceSummaryInfoGrid.CellFormatting += new CellFormattingEventHandler(searchSpaceSummaryInfoGrid_CellFormatting);
            searchSpaceSummaryInfoGrid.ToolTipTextNeeded -= new ToolTipTextNeededEventHandler(searchSpaceSummaryInfoGrid_ToolTipTextNeeded);
            searchSpaceSummaryInfoGrid.ToolTipTextNeeded += new ToolTipTextNeededEventHandler(searchSpaceSummaryInfoGrid_ToolTipTextNeeded);

            searchSpaceSummaryInfoGrid.Text = "";

            // The link is docked to the bottom while the grid fills the rest, so it stays visible
            // under the grid however many rows there are.
            exportLink.Dock = DockStyle.Bottom;
            exportLink.Padding = new System.Windows.Forms.Padding(22, 8, 5, 8);
            exportLink.Click += new EventHandler(exportLink_Click);

            infoPanel.Dock = DockStyle.Fill;
            infoPanel.Controls.Add(searchSpaceSummaryInfoGrid);
            infoPanel.Controls.Add(exportLink);
            infoPanel.Paint += new System.Windows.Forms.PaintEventHandler(infoPanel_Paint);
        }
        public override string getName()
        {
            return "Search space summary";
        }
        public override void resetAll()
        {
        }

        /// <summary>
        /// Returns the same panel on every call; for a node that is not a SuperRunNode, the grid
        /// keeps its previous rows and is still fitted and returned.
        /// </summary>
        protected override RadPanel doGetPanel(RadTreeNode node)
        {
            isEmpty = true;
            gridScrollPosition = searchSpaceSummaryInfoGrid.TableElement.VScrollBar.Value;
            if (node is SuperRunNode)
            {
                SearchEngine_TransferObjects.SuperRun superRun = ((SuperRunNode)node).SuperRun;
                List<MetaParameter> metaParams = MetaData.getSearchSpaceMetaData(superRun);
                // Setting DataSource to null first detaches the old list, so binding the new list
                // rebuilds the rows even if the list has the same shape.
                searchSpaceSummaryInfoGrid.DataSource = null;
                searchSpaceSummaryInfoGrid.DataSource = metaParams;
                searchSpaceSummaryInfoGrid.Refresh();
            }
            searchSpaceSummaryInfoGrid.BestFitColumns();
            infoPanel.ResumeLayout(true);
            searchSpaceSummaryInfoGrid.TableElement.VScrollBar.Value = gridScrollPosition;
            return infoPanel;
        }
        protected override void doRefresh()
        {
            // Does nothing when no node is selected; the returned panel is ignored because the
            // grid inside the panel already on screen is updated in place.
            if (selectedNode != null)
            {
                doGetPanel(selectedNode);
            }
        }
        private void exportLink_Click(object sender, EventArgs e)
        {
            // Exports only when the grid holds a MetaParameter list and the selected node is a
            // superrun, whose raw file name seeds the suggested file name.
            if (searchSpaceSummaryInfoGrid != null && searchSpaceSummaryInfoGrid.DataSource is List<MetaParameter> && selectedNode is SuperRunNode)
            {
                SaveFileDialog saveFile = SmartFileDialog.getSaveFileDialog("SaveSearchSpaceMeta");
                // For a raw file name "run1", the suggested name is "run1_searchspace_meta.xls";
                // the contents are plain tab-separated text despite the extension.
                saveFile.FileName = ((SuperRunNode)selectedNode).SuperRun.RawFileName + "_searchspace_meta.xls";
                saveFile.Filter = "Tab Seperated xls File (*.xls)|*.xls|All files (*.*)|*.*";
                if (saveFile.ShowDialog() == DialogResult.OK)
                {
                    StreamWriter writer = new StreamWriter(saveFile.FileName);
                    // Writes a header line, then one "Parameter<tab>Value" line for each bound
                    // row, in list order.
                    writer.WriteLine("Parameter\tValue");
                    foreach (MetaParameter param in (List<MetaParameter>)searchSpaceSummaryInfoGrid.DataSource)
                    {
                        writer.WriteLine(param.Parameter + "\t" + param.Value);
                    }
                    writer.Close();
                }
                // The dialog is disposed whether or not the user confirmed the save.
                saveFile.Dispose();
            }
        }
        #region Grid Formating
        private void searchSpaceSummaryInfoGrid_ViewCellFormatting(object sender, CellFormattingEventArgs e)
        {
            e.CellElement.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
            e.CellElement.BorderWidth = 0;
            e.CellElement.DrawBorder = false;
        }
        /// <summary>
        /// Only cells with a value, on rows bound to a MetaParameter, get a tooltip; a null tip
        /// leaves the cell's tooltip text unchanged.
        /// </summary>
        private void searchSpaceSummaryInfoGrid_CellFormatting(object sender, CellFormattingEventArgs e)
        {
            //we're only setting the tooltips here
            if (e.CellElement.Value != null && e.CellElement.RowElement.Data.DataBoundItem is MetaParameter)
            {
                string tip = ((MetaParameter)e.CellElement.RowElement.Data.DataBoundItem).getToolTip();
                if (tip != null)
                {
                    e.CellElement.ToolTipText = tip;
                }
            }
        }
        private void searchSpaceSummaryInfoGrid_ToolTipTextNeeded(object sender, ToolTipTextNeededEventArgs e)
        {
            // Both delays are in milliseconds: a tooltip reappears 100 ms after the pointer moves
            // between cells and stays up for 20 seconds.
            e.ToolTip.ReshowDelay = 100;
            e.ToolTip.AutoPopDelay = 20000;
        }
        #endregion
        #region Panel Formatting
        private void infoPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // Runs on every repaint and refits the columns to the cells currently in view, so the
            // widths follow scrolling and resizing.
            searchSpaceSummaryInfoGrid.BestFitColumns(BestFitColumnMode.DisplayedCells);
        }
        #endregion

    }
}
