/*
 * Shows a superrun's run-level metadata in a two-column parameter/value grid with a "Save As..."
 * link below it, and can export those rows as tab-separated text. The grid, link and panel are
 * built once in the constructor. doGetPanel rebinds the grid to MetaData.getSuperRunMetaData and
 * returns the same panel each time, and doRefresh repeats that for selectedNode. Exporting reads
 * back the list currently bound to the grid, so the saved file matches what the grid shows.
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
    public class SuperRunSummaryPlottable : AbstractPlottable
    {
        /// <summary>
        /// The DataSource of this grid, a List of MetaParameter, is both the displayed data and the
        /// data written by the export link.
        /// </summary>
        private GridViewTemplate superrunSummaryInfoGrid = new GridViewTemplate();
        private LinkLabelTemplate exportLink = new LinkLabelTemplate("Save As...");
        private NoInternalBordersPanel infoPanel = new NoInternalBordersPanel();
        /// <summary>
        /// The scroll offset is captured just before rebinding and put back just after, so
        /// refreshing the same run does not jump the view to the top.
        /// </summary>
        private int gridScrollPosition;

        public SuperRunSummaryPlottable()
        {
            superrunSummaryInfoGrid.Dock = DockStyle.Fill;
            superrunSummaryInfoGrid.GridViewElement.BorderWidth = 0;
            superrunSummaryInfoGrid.GridViewElement.GroupPanelElement.DrawBorder = false;
            // The -= before each += keeps a single subscription per event, so the formatting and
            // tooltip handlers never run twice for one event.
            superrunSummaryInfoGrid.ViewCellFormatting -= new CellFormattingEventHandler(superrunSummaryInfoGrid_ViewCellFormatting);
            superrunSummaryInfoGrid.ViewCellFormatting += new CellFormattingEventHandler(superrunSummaryInfoGrid_ViewCellFormatting);
            superrunSummaryInfoGrid.CellFormatting -= new CellFormattingEventHandler(superrunSummaryInfoGrid_CellFormatting);
            superrunSummaryInfoGrid.CellFormatting += new CellFormattingEventHandler(superrunSummaryInfoGrid_CellFormatting);
            superrunSummaryInfoGrid.ToolTipTextNeeded -= new ToolTipTextNeededEventHandler(superrunSummaryInfoGrid_ToolTipTextNeeded);
            superrunSummaryInfoGrid.ToolTipTextNeeded += new ToolTipTextNeededEventHandler(superrunSummaryInfoGrid_ToolTipTextNeeded);

            superrunSummaryInfoGrid.Text = "";

            // The bottom dock keeps the link pinned under the grid, which fills the remaining
            // panel area.
            exportLink.Dock = DockStyle.Bottom;
            exportLink.Padding = new System.Windows.Forms.Padding(22, 8, 5, 8);
            exportLink.Click += new EventHandler(exportLink_Click);

            infoPanel.Dock = DockStyle.Fill;
            infoPanel.Controls.Add(superrunSummaryInfoGrid);
            infoPanel.Controls.Add(exportLink);
            infoPanel.Paint += new System.Windows.Forms.PaintEventHandler(infoPanel_Paint);
        }
        public override string getName()
        {
            return "Run Summary";
        }
        public override void resetAll()
        {
        }
        protected override void doRefresh()
        {
            // Without a selected node there is nothing to rebind; the returned panel is ignored
            // because the one already displayed is updated in place.
            if (selectedNode != null)
            {
                doGetPanel(selectedNode);
            }
        }
        /// <summary>
        /// The panel instance never changes; a node other than a SuperRunNode leaves the grid's old
        /// rows in place, and they are still fitted and returned.
        /// </summary>
        protected override RadPanel doGetPanel(RadTreeNode node)
        {
            isEmpty = true;
            gridScrollPosition = superrunSummaryInfoGrid.TableElement.VScrollBar.Value;
            if (node is SuperRunNode)
            {
                SearchEngine_TransferObjects.SuperRun superRun = ((SuperRunNode)node).SuperRun;
                List<MetaParameter> metaParams = MetaData.getSuperRunMetaData(superRun);
                // Clearing the binding before assigning the new list makes the grid rebuild its
                // rows from scratch.
                superrunSummaryInfoGrid.DataSource = null;
                superrunSummaryInfoGrid.DataSource = metaParams;
                superrunSummaryInfoGrid.Refresh();
            }
            superrunSummaryInfoGrid.BestFitColumns();
            infoPanel.ResumeLayout(true);
            superrunSummaryInfoGrid.TableElement.VScrollBar.Value = gridScrollPosition;
            return infoPanel;
        }

        private void exportLink_Click(object sender, EventArgs e)
        {
            // Requires a bound MetaParameter list and a selected superrun, since the default file
            // name is built from that run's raw file name.
            if (superrunSummaryInfoGrid != null && superrunSummaryInfoGrid.DataSource is List<MetaParameter> && selectedNode is SuperRunNode)
           {
               SaveFileDialog saveFile = SmartFileDialog.getSaveFileDialog("SaveRunMeta");
               // A raw file name "run1" gives the suggested name "run1_meta.xls", though the file
               // written is tab-separated text.
               saveFile.FileName = ((SuperRunNode)selectedNode).SuperRun.RawFileName+"_meta.xls";
               saveFile.Filter = "Tab Seperated xls File (*.xls)|*.xls|All files (*.*)|*.*";
               if (saveFile.ShowDialog() == DialogResult.OK)
               {
                   StreamWriter writer = new StreamWriter(saveFile.FileName);
                   // A header line comes first, followed by one tab-separated parameter and value
                   // per bound row, in list order.
                   writer.WriteLine("Parameter\tValue");
                   foreach (MetaParameter param in (List<MetaParameter>)superrunSummaryInfoGrid.DataSource)
                   {
                       writer.WriteLine(param.Parameter + "\t" + param.Value);
                   }
                   writer.Close();
               }
               // Disposed on both the OK and the cancel paths.
               saveFile.Dispose();
           }
        }
        #region Grid formatting
        private void superrunSummaryInfoGrid_ViewCellFormatting(object sender, CellFormattingEventArgs e)
        {
            e.CellElement.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
            e.CellElement.BorderWidth = 0;
            e.CellElement.DrawBorder = false;
        }
        /// <summary>
        /// Sets a tooltip only for non-null cells on rows bound to a MetaParameter; when getToolTip
        /// returns null, any existing tooltip text stays.
        /// </summary>
        private void superrunSummaryInfoGrid_CellFormatting(object sender, CellFormattingEventArgs e)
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
        private void superrunSummaryInfoGrid_ToolTipTextNeeded(object sender, ToolTipTextNeededEventArgs e)
        {
            // Values are in milliseconds: 100 ms before a tooltip reappears on another cell, and
            // 20 seconds before it hides.
            e.ToolTip.ReshowDelay = 100;
            e.ToolTip.AutoPopDelay = 20000;
        }
        #endregion
        #region Panel Formatting
        private void infoPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // Refits the columns to the visible cells on every repaint, so the widths track what
            // is currently on screen.
            superrunSummaryInfoGrid.BestFitColumns(BestFitColumnMode.DisplayedCells);
        }
        #endregion

    }
}
