/*
 * Shows the live log of the selected experiment in a list with a "Save Log As" link below it. The
 * first experiment node builds the panel once, registers a FormatedMessageObserver for the
 * experiment's channel with the global MessageLogger and subscribes to lock changes. Selecting a
 * different experiment clears the list and moves the observer and the lock subscription to the new
 * experiment. The link is enabled only while the experiment is unlocked, and saving writes the
 * channel's messages through a short-lived FileLogger. Nodes that are not experiments yield no
 * panel.
 */
using GuiTemplates;
using MessageLoggerNS;
using ProteomicsTransferObjects.Observer;
using SearchEngine_GUI.NodeObjects;
using SearchEngine_TransferObjects;
using SearchEngineEnvironmentUtil;
using SearchEngineProcessLayer.Reporting;
using System;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace SearchEngine_GUI.Plots
{
	public class ExperimentLogPlottable : AbstractPlottable
	{
		BorderlessPanel returnPanel = new BorderlessPanel();

		RadListControl logList;
		/// <summary>
		/// Replaced on the first build by the version check; the chosen level is then reused for
		/// every later observer and for saved files.
		/// </summary>
		ErrorLevel errorLevel = ErrorLevel.DEBUG;
		private FormatedMessageObserver observer;
		private Experiment currentExperiment;

		LinkLabelTemplate saveAsLink = new LinkLabelTemplate("Save Log As...");

		protected override RadPanel doGetPanel(RadTreeNode node)
		{
			if (node is ExperimentNode)
			{
				// The log list, observer and lock handler are built only once; later experiment
				// nodes reuse the same panel and get a new observer on their own channel.
				if (logList == null)
				{
					logList = new RadListControl();
					logList.Dock = DockStyle.Fill;
					logList.ListElement.BorderWidth = 0;

					int channel = ((ExperimentNode)node).Experiment.getChannel();
					//i have to do it this strange way because of a the padding setting in the 
					BorderlessPanel logListPanel = new BorderlessPanel();
					logListPanel.Padding = new Padding(17, 4, 4, 4);
					logListPanel.Dock = DockStyle.Fill;
					RadPanel exportLinkPanel = new RadPanel();
					saveAsLink.Dock = DockStyle.Left;
					saveAsLink.Click += saveAsLink_Click;
					exportLinkPanel.Height = 25;
					exportLinkPanel.Padding = new Padding(17, 7, 2, 2);
					exportLinkPanel.Controls.Add(saveAsLink);
					exportLinkPanel.Dock = DockStyle.Bottom;
					exportLinkPanel.PanelElement.PanelBorder.BoxStyle = BorderBoxStyle.FourBorders;
					exportLinkPanel.PanelElement.PanelBorder.LeftWidth = 0;
					exportLinkPanel.PanelElement.PanelBorder.RightWidth = 0;
					exportLinkPanel.PanelElement.PanelBorder.BottomWidth = 0;
					exportLinkPanel.PanelElement.PanelBorder.TopWidth = 1;
					exportLinkPanel.PanelElement.PanelBorder.TopColor = TemplateColors.BORDER_DARK;
					returnPanel.Padding = new Padding(1);

					// Software version 5 or higher shows DEBUG messages; lower versions show only
					// IMPORTANT ones.
					if ((int)Util.SOFTWAREVERSION >= 5)
						errorLevel = ErrorLevel.DEBUG;
					else
						errorLevel = ErrorLevel.IMPORTANT;
					// The observer listens on the experiment's channel; it is registered with the
					// global logger and removed only when another experiment is shown.
					observer = new FormatedMessageObserver(errorLevel, channel, 500);
					observer.addLogBox(logList);
					MessageLoggerNS.MessageLogger.getInstance().addObserver(observer);

					((ExperimentNode)node).Experiment.ExperimentLockChanged += ExperimentLogPlotable_ExperimentLockChanged;
					saveAsLink.Enabled = !((ExperimentNode)node).Experiment.isLocked();

					logListPanel.Controls.Add(logList);
					returnPanel.Controls.Add(logListPanel);
					returnPanel.Controls.Add(exportLinkPanel);
				}
				else if (currentExperiment != ((ExperimentNode)node).Experiment)
				{
					// The old observer is removed before the new one is added, so the list stops
					// receiving the previous experiment's channel before it is cleared and
					// refilled.
					Experiment experiment = ((ExperimentNode)node).Experiment;
					MessageLoggerNS.MessageLogger.getInstance().removeObserver(observer);
					if (currentExperiment != null)
						currentExperiment.ExperimentLockChanged -= ExperimentLogPlotable_ExperimentLockChanged;
					logList.Items.Clear();
					observer = new FormatedMessageObserver(errorLevel, experiment.getChannel(), 500);
					observer.addLogBox(logList);
					MessageLoggerNS.MessageLogger.getInstance().addObserver(observer);
					experiment.ExperimentLockChanged += ExperimentLogPlotable_ExperimentLockChanged;
					saveAsLink.Enabled = !experiment.isLocked();
				}
				// Updated on every call, so selecting the same experiment again keeps the current
				// observer and list contents.
				currentExperiment = ((ExperimentNode)node).Experiment;
				return returnPanel;
			}
			return null;
		}

		private void ExperimentLogPlotable_ExperimentLockChanged(object sender, ExperimentLockChangedEventArgs e)
		{
			// Lock changes can be raised off the UI thread; the handler then re-enters itself
			// through Invoke on the master form before touching the link.
			if (MasterForm.Instance.InvokeRequired)
			{
				Action<object, ExperimentLockChangedEventArgs> method = ExperimentLogPlotable_ExperimentLockChanged;
				MasterForm.Instance.Invoke(method, sender, e);
			}
			else
			{
				saveAsLink.Enabled = !((Experiment)sender).isLocked();
			}
		}

		private void saveAsLink_Click(object sender, EventArgs e)
		{
			// Saving is allowed only while the experiment is unlocked; a locked experiment gets an
			// information box instead.
			if (selectedNode != null && selectedNode is ExperimentNode)
			{
				Experiment exp = ((ExperimentNode)selectedNode).Experiment;
				if (!exp.isLocked())
				{
					SaveFileDialog dialog = new SaveFileDialog();
					dialog.Filter = "Text file (*.txt)|*.txt";
					dialog.FileName = ReportUtil.getExperimentReportName(exp, "AnalysisLog", ReportingTriggerType.EXPERIMENT_FINISHED, null, ".txt");
					if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						// Uses the same channel and error level as the on-screen list; the logger
						// is closed before it is removed from MessageLogger.
						FileLogger fileLogger = new FileLogger(dialog.FileName, errorLevel, exp.getChannel(), false);
						MessageLogger.getInstance().addObserver(fileLogger);
						fileLogger.close();
						MessageLogger.getInstance().removeObserver(fileLogger);
					}
					dialog.Dispose();
				}
				else
				{
					RadMessageBox.Show(MasterForm.Instance, "Log can not be saved while analysis is still running!", "Analysis still running", 
						MessageBoxButtons.OK, RadMessageIcon.Info);
				}
			}
		}

		/// <summary>
		/// Nothing to reset: the list is filled by the observer, not by rebuilds.
		/// </summary>
		public override void resetAll()
		{
		}

		protected override void doRefresh()
		{
		}

		public override String getName()
		{
			return "Analysis Log";
		}
	}
}
