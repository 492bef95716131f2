/*
 * Draws a bar chart of how many MS2 scans had each number of features, for a super-run node.
 * doGetPanel reads the run's feature-count-to-scan-count map, sorts the feature counts ascending,
 * uses them as bar labels and the scan counts as bar values. Any node that is not a super run, or
 * a run whose map is empty, raises BGSPlottingException instead of returning a panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChartLib;
using ChartLib.Elements;
using GuiTemplates;
using SearchEngine_GUI.NodeObjects;
using SearchEngine_TransferObjects;
using Telerik.WinControls.UI;
using ZedGraph;

namespace SearchEngine_GUI.Plots
{
	public class FeaturesPerScanPlottable : AbstractPlottable
	{
		private BarChartPanel barChart = new BarChartPanel(1, BarType.SortedOverlay, null, null, true);

		static string xlabel = "Number of features";
		static string ylabel = "Number of MS2 scans";

		public FeaturesPerScanPlottable()
		{
			barChart.setTitle("");
			barChart.setXLabel(xlabel);
			barChart.setYLabel(ylabel);
		}

		public override String getName()
		{
			return "Features per scan";
		}

		public override void resetAll()
		{
		}

		protected override RadPanel doGetPanel(RadTreeNode node)
		{
			barChart.clear();
			if (node is SuperRunNode)
			{
				SuperRun superRun = ((SuperRunNode)node).SuperRun;

				if (superRun.rawFileResults.featuresAndNumberOfScans.Count > 0)
				{
					List<int> keys = new List<int>();
					// Keys are copied out and sorted so the bars run from fewest to most features,
					// e.g. a map {3:10, 1:4} gives labels "1","3" with values 4,10.
					for (int i = 0; i < superRun.rawFileResults.featuresAndNumberOfScans.Count; i++)
					{
						keys.Add(superRun.rawFileResults.featuresAndNumberOfScans.ElementAt(i).Key);
					}
					keys.Sort();

					double[] values = new double[keys.Count];
					string[] labels = new string[keys.Count];
					for (int i = 0; i < keys.Count; i++)
					{
						labels[i] = keys[i].ToString();
						values[i] = superRun.rawFileResults.featuresAndNumberOfScans[keys[i]];
					}

					DataSet data = new DataSet(values, labels, "", false);
					barChart.addData(data);
					barChart.refreshMe();

					return barChart;
				}
			}
			throw new BGSPlottingException("Raw file is not yet processed.");
		}

		protected override void doRefresh()
		{
			if (selectedNode != null)
			{
				doGetPanel(selectedNode);
			}
		}
	}
}
