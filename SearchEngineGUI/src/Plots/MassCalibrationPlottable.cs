/*
 * Builds one panel for a super-run node by asking MassShiftPlot for a chart per m/z-range run,
 * each in its own split panel. The constructor creates the container once; doGetPanel empties and
 * refills it, and doRefresh repeats that for the selected node.
 */
using GuiTemplates;
using SearchEngine_GUI.NodeObjects;
using SearchEngine_TransferObjects;
using Telerik.WinControls.UI;

namespace SearchEngine_GUI.Plots
{
	/// <summary>
	/// Places one mass-shift plot per m/z-range run side by side, for either MS1 or MS2
	/// calibration.
	/// </summary>
	public class MassCalibrationPlottable : AbstractPlottable
	{
		RadPanel mainPanel;
		SplitContainerTemplate splitContainer;

		/// <summary>
		/// Chooses both the display name and whether each run's MS1 or MS2 calibration is plotted.
		/// </summary>
		bool useMS1 = true;

		public MassCalibrationPlottable(bool useMS1)
		{
			this.useMS1 = useMS1;
			splitContainer = new SplitContainerTemplate(System.Windows.Forms.Orientation.Vertical);
			splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			mainPanel = new RadPanel();
			mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			mainPanel.Controls.Add(splitContainer);
		}

		public override string getName()
		{
			if (useMS1)
				return "MS1 Mass Calibration";
			else
				return "MS2 Mass Calibration";
		}

		public override void resetAll()
		{
		}

		protected override RadPanel doGetPanel(RadTreeNode node)
		{
			// The panels are rebuilt on each call, so old plots are dropped before adding new
			// ones.
			splitContainer.Controls.Clear();
			if (node is SuperRunNode)
			{
				SuperRun superRun = ((SuperRunNode)node).SuperRun;

				int runCount = superRun.runPerMZRange.Count;
				// With no runs the method throws rather than returning an empty container.
				if (runCount == 0)
				{
					throw new BGSPlottingException("Mass calibration is not yet performed.");
				}

				for (int i = 0; i < runCount; i++)
				{
					SplitPanel split = new SplitPanel();

					//show mz/error diagram
					RadPanel panel = null;

					try
					{
						panel = MassShiftPlot.getPanel(superRun[i], useMS1);
					}
					catch (BGSPlottingException e)
					{
						// A run whose plot fails gets a centred text panel with the message, so
						// the other runs still show.
						panel = new BorderlessPanel();
						panel.Text = e.Message;
						panel.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
					}

					panel.Dock = System.Windows.Forms.DockStyle.Fill;
					split.Controls.Add(panel);
					splitContainer.Controls.Add(split);
				}
			}
			// Non-super-run nodes get the emptied container back.
			return mainPanel;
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
