/*
 * Shows an experiment's meta parameters in a grid with a "Save As" link that exports them.
 * doGetPanel binds the list returned by MetaData.getExperimentMetaData to the grid and keeps the
 * vertical scroll position across reloads. The export link writes the grid's bound list as
 * tab-separated text. Formatting handlers remove cell borders, set padding and show each
 * parameter's tooltip; painting the panel refits the column widths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using GuiTemplates;
using SearchEngine_GUI.NodeObjects;
using SearchEngine_TransferObjects;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace SearchEngine_GUI.Plots
{
	public class ExperimentSummaryPlottable : AbstractPlottable
	{
		private GridViewTemplate expSummaryInfoGrid = new GridViewTemplate();
		private LinkLabelTemplate exportLink = new LinkLabelTemplate("Save As...");
		int gridScrollPosition = 0;

		NoInternalBordersPanel infoPanel = new NoInternalBordersPanel();

		public ExperimentSummaryPlottable()
		{

			expSummaryInfoGrid.Dock = DockStyle.Fill;
			expSummaryInfoGrid.GridViewElement.BorderWidth = 0;
			expSummaryInfoGrid.GridViewElement.GroupPanelElement.DrawBorder = false;
			// Removing before adding leaves exactly one subscription of each handler.
			expSummaryInfoGrid.ViewCellFormatting -= expSummaryInfoGrid_ViewCellFormatting;
			expSummaryInfoGrid.ViewCellFormatting += expSummaryInfoGrid_ViewCellFormatting;
			expSummaryInfoGrid.CellFormatting -= expSummaryInfoGrid_CellFormatting;
			expSummaryInfoGrid.CellFormatting += expSummaryInfoGrid_CellFormatting;

			expSummaryInfoGrid.ToolTipTextNeeded -= expSummaryInfoGrid_ToolTipTextNeeded;
			expSummaryInfoGrid.ToolTipTextNeeded += expSummaryInfoGrid_ToolTipTextNeeded;

			expSummaryInfoGrid.Text = "";
			exportLink.Dock = DockStyle.Bottom;
			exportLink.Padding = new Padding(22, 8, 5, 8);
			exportLink.Click += exportLink_Click;

			infoPanel.Dock = DockStyle.Fill;
			infoPanel.Controls.Add(expSummaryInfoGrid);
			infoPanel.Controls.Add(exportLink);
			infoPanel.Paint += infoPanel_Paint;
		}

		public override String getName()
		{
			return "Experiment Summary";
		}

		public override void resetAll()
		{
		}

		protected override void doRefresh()
		{
			if (selectedNode != null)
			{
				doGetPanel(selectedNode);
			}
		}

		protected override RadPanel doGetPanel(RadTreeNode node)
		{
			isEmpty = true;
			// Saved before the grid is rebound and written back after the column fit, so reloading
			// the same view keeps the user's place.
			gridScrollPosition = expSummaryInfoGrid.TableElement.VScrollBar.Value;
			if (node is ExperimentNode)
			{
				Experiment exp = ((ExperimentNode)node).Experiment;

				List<SearchEngineProcessLayer.RawFileAccess.MetaParameter> parameter = SearchEngineProcessLayer.RawFileAccess.MetaData.getExperimentMetaData(exp);
				// Setting null first makes the grid drop its old binding before the new list is
				// bound.
				expSummaryInfoGrid.DataSource = null;
				expSummaryInfoGrid.DataSource = parameter;

				expSummaryInfoGrid.Refresh();
			}

			// Runs for any node; for a non-experiment node the grid keeps its previous contents.
			expSummaryInfoGrid.BestFitColumns();
			//workaround
			//load space by reducing screenspace for table back to normal
			infoPanel.ResumeLayout(true);
			//workaround end

			expSummaryInfoGrid.TableElement.VScrollBar.Value = gridScrollPosition;

			return infoPanel;
		}

		void exportLink_Click(object sender, EventArgs e)
		{
			// Export works only when the grid is bound to a meta parameter list and an experiment
			// node is selected.
			if (expSummaryInfoGrid != null && expSummaryInfoGrid.DataSource is List<SearchEngineProcessLayer.RawFileAccess.MetaParameter>
				&& selectedNode is ExperimentNode)
			{
				SaveFileDialog dialog = SmartFileDialog.getSaveFileDialog("SaveExpMeta");
				dialog.FileName = ((ExperimentNode)selectedNode).Experiment.ExperimentName + "_meta.xls";
				dialog.Filter = "Tab Seperated xls File (*.xls)|*.xls|All files (*.*)|*.*";
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					StreamWriter writer = new StreamWriter(dialog.FileName);
					// Output is a header line, then one "parameter TAB value" line per entry in
					// grid order; despite the .xls name it is plain tab-separated text.
					writer.WriteLine("Parameter\tValue");
					foreach (SearchEngineProcessLayer.RawFileAccess.MetaParameter entry in (List<SearchEngineProcessLayer.RawFileAccess.MetaParameter>)expSummaryInfoGrid.DataSource)
					{
						writer.WriteLine(entry.Parameter + "\t" + entry.Value);
					}
					writer.Close();
				}
				dialog.Dispose();
			}
		}

		void expSummaryInfoGrid_ViewCellFormatting(object sender, CellFormattingEventArgs e)
		{
			e.CellElement.Padding = new Padding(2, 2, 2, 2);

			e.CellElement.BorderWidth = 0;
			e.CellElement.DrawBorder = false;
		}

		void expSummaryInfoGrid_CellFormatting(object sender, CellFormattingEventArgs e)
		{
			// Tooltips come from the row's bound MetaParameter; a null tooltip leaves the cell's
			// tooltip unchanged.
			if (e.CellElement.Value != null)
			{
				if (e.CellElement.RowElement.Data.DataBoundItem is SearchEngineProcessLayer.RawFileAccess.MetaParameter)
				{
					String toolTip = ((SearchEngineProcessLayer.RawFileAccess.MetaParameter)e.CellElement.RowElement.Data.DataBoundItem).getToolTip();
					if (toolTip != null)
						e.CellElement.ToolTipText = toolTip;
				}
			}
		}

		void expSummaryInfoGrid_ToolTipTextNeeded(object sender, ToolTipTextNeededEventArgs e)
		{
			// Tooltips reappear after 100 ms and stay up to 20 seconds.
			e.ToolTip.ReshowDelay = 100;
			e.ToolTip.AutoPopDelay = 20000;
		}

		private void infoPanel_Paint(object sender, PaintEventArgs e)
		{
			// Refitting on every paint keeps the widths matched to the rows currently displayed.
			expSummaryInfoGrid.BestFitColumns(BestFitColumnMode.DisplayedDataCells);
		}
	}
}
