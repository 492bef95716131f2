/*
 * Base class for line-chart plottables built on a single reusable LineChartPanel. doGetPanel first
 * rebuilds a panel that unselect flushed, then empties it and the collected data sets, lets the
 * subclass fill chartData through processData and AddData, and finally adjustChart pushes title,
 * labels, scales, menu items, selection and all data sets to the panel. The panel is created
 * lazily by clear or resetAll and then reused for every node. Axes are reset only when a new panel
 * had to be created or a subclass hook asks for it. Subclasses track data ranges through the
 * min/max accessors.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ChartLib;
using ChartLib.Elements;
using GuiTemplates;
using Telerik.WinControls.UI;
using ZedGraph;

namespace SearchEngine_GUI.Plots
{
	public abstract class AbstractLineChart : AbstractPlottable
	{
		protected string title;
		protected string xLabel;
		protected string yLabel;

		public readonly string LONGDASH = "  —  ";

		protected List<DataSet> chartData = new List<DataSet>();

		protected LineChartPanel chart = null;

		/// <summary>
		/// Each minimum starts at Double.MaxValue and each maximum at Double.MinValue, so the first
		/// comparison with a real value replaces it: Math.Min(Double.MaxValue, 3.2) gives 3.2.
		/// </summary>
		private double minX = Double.MaxValue;
		private double maxX = Double.MinValue;
		private double minY = Double.MaxValue;
		private double maxY = Double.MinValue;


		public AbstractLineChart(string title, string xLabel, string yLabel)
		{
			this.title = title;
			this.xLabel = xLabel;
			this.yLabel = yLabel;
			// resetAll reaches clear, which calls the showLegend, showPointLabels and
			// initSelectionChangeHandler overrides while the derived constructor body has not run
			// yet, so those overrides must not depend on fields set there.
			resetAll();

		}

		public override void unselect()
		{
			if (chart != null)
			{
				// Only flushes the panel; the next doGetPanel restores it with RebuildFromCache
				// before new data is added.
				chart.FlushForRebuild();
			}
		}

		protected abstract void processData(RadTreeNode treenode);

		protected abstract Boolean showLegend();

		protected virtual bool alwaysResetAxis() { return false; }

		protected abstract void setXAxisRange(RadTreeNode treenode);

		protected abstract void setYAxisRange(RadTreeNode treenode);

		protected Double getMinX()
		{
			return minX;
		}

		protected Double getMaxX()
		{
			return maxX;
		}

		protected Double getMinY()
		{
			return minY;
		}

		protected Double getMaxY()
		{
			return maxY;
		}

		protected void setMinX(Double x)
		{
			minX = x;
		}

		protected void setMaxX(Double x)
		{
			maxX = x;
		}

		protected void setMinY(Double y)
		{
			minY = y;
		}

		protected void setMaxY(Double y)
		{
			maxY = y;
		}

		private void resetAxis()
		{
			minX = Double.MaxValue;
			maxX = Double.MinValue;
			minY = Double.MaxValue;
			maxY = Double.MinValue;
		}

		/// <summary>
		/// Drops the collected data sets and empties an existing panel; when there is none yet, it
		/// creates one and applies the legend, point-label and selection-handler settings from the
		/// subclass hooks.
		/// </summary>
		public void clear()
		{
			chartData.Clear();
			if (chart != null)
			{
				chart.clear();
			}
			else
			{
				chart = new LineChartPanel();
				chart.showLegend(showLegend());
				chart.ShowPointLabels = showPointLabels();
				initSelectionChangeHandler(chart);
			}
		}

		public override void resetAll()
		{
			clear();

			if (chart == null)
			{
				chart = new LineChartPanel();
				initSelectionChangeHandler(chart);
			}
		}

		/// <summary>
		/// Reruns the full panel build for the current node, then repaints; nothing happens while
		/// no node is selected.
		/// </summary>
		protected override void doRefresh()
		{
			if (selectedNode != null)
			{
				doGetPanel(selectedNode);
				chart.repaintMe();
			}
		}

		protected void AddData(DataSet data)
		{
			chartData.Add(data);
		}

		protected override RadPanel doGetPanel(RadTreeNode node)
		{
			if (chart != null)
			{
				// Must run before the panel is emptied and refilled, otherwise a panel flushed by
				// unselect would be worked on without its rebuilt state.
				chart.RebuildFromCache();//if the panel was flushed before we have to rebuild it
			}

			// True only when no panel existed, which forces adjustChart to reset the axes.
			bool resetAll = emptyChartPanel(node);
			processData(node);

			adjustChart(resetAll);
			return chart;
		}

		/// <summary>
		/// Returns whether a new panel had to be created; in both branches the collected data sets
		/// are cleared as well.
		/// </summary>
		protected bool emptyChartPanel(RadTreeNode node)
		{
			bool resetNeeded = chart == null;

			//chart not existent --> create new chartpanel
			if (resetNeeded)
			{
				resetAll();
			}
			//otherwise delete old data
			else
			{
				clear();
			}

			chart.AutoScroll = true;
			chart.clear();
			return resetNeeded;
		}


		protected void adjustChart(bool resetAllNeeded)
		{
			chart.CustomYAxisScale = getCustomYScale();
			chart.CustomXAxisScale = getCustomXScale();

			chart.setTitle(getTitle());
			chart.setXLabel(getXLabel());
			chart.setYLabel(getYLabel());

			chart.setCustomMenuStripItems(customMenuItems());
			chart.AllowManualSelection(allowManualSelection());

			// isEmpty reflects the data sets collected by processData for this node, counted
			// before they are handed to the panel.
			isEmpty = chartData.Count == 0;
			chart.addData(chartData.ToArray());

			{
				//query for possible activation spots
				float x = 0, width = 0;
				// The default getSelection returns false, so a selection is shown only when a
				// subclass fills x and width and returns true.
				if (getSelection(ref x, ref width))
				{
					chart.setSelection(x, width);
					chart.ShowSelection = true;
					chart.AllowManualSelection(allowManualSelection());
				}
			}

			// The reset runs after the new data sets are added; adjustAxis then lets the subclass
			// apply its own ranges.
			if (resetAllNeeded || alwaysResetAxis() || needsAxisReset())
			{
				chart.resetAxis();
				adjustAxis();
			}
		}

		public String getTitle()
		{
			return title;
		}

		/// <summary>
		/// Updates both the stored title and the live panel; the constructor's resetAll ensures the
		/// panel exists.
		/// </summary>
		public void setTitle(String title)
		{
			this.title = title;
			chart.setTitle(title);
		}

		public String getXLabel()
		{
			return xLabel;
		}

		public String getYLabel()
		{
			return yLabel;
		}

		/// <summary>
		/// Returns the name of the plottable type
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return getName();
		}

		protected virtual Boolean getSelection(ref float x, ref float width)
		{
			return false;
		}

		protected virtual Boolean allowManualSelection()
		{
			return true;
		}

		protected virtual void initSelectionChangeHandler(LineChartPanel chart)
		{
		}

		protected virtual ICustomAxisScale getCustomYScale()
		{
			return null;
		}

		protected virtual ICustomAxisScale getCustomXScale()
		{
			return null;
		}

		protected virtual Boolean showPointLabels()
		{
			return false;
		}

		protected virtual ToolStripItem[] customMenuItems()
		{
			return null;
		}

		public virtual void adjustAxis()
		{
		}

		protected virtual Boolean needsAxisReset()
		{
			return false;
		}
	}

	/// <summary>
	/// Carries the tree nodes a refresh is meant for; a single node is wrapped in a one-element
	/// list.
	/// </summary>
	public class RefreshRequestedEventArgs : System.EventArgs
	{
		List<RadTreeNode> selectedNodes;

		public RefreshRequestedEventArgs()
		{
		}

		public RefreshRequestedEventArgs(List<RadTreeNode> selectedNodes)
		{
			this.selectedNodes = selectedNodes;
		}

		public RefreshRequestedEventArgs(RadTreeNode selectedNode)
		{
			selectedNodes = new List<RadTreeNode>();
			selectedNodes.Add(selectedNode);
		}

		/// <summary>
		/// Returns null when the parameterless constructor was used.
		/// </summary>
		public List<RadTreeNode> getSelectedNodes()
		{
			return selectedNodes;
		}
	}
}
