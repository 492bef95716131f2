/*
 * Defines the base panel for QC plots, plus a helper that reduces a float array to one value by a
 * DataMode. The public wrappers loadData, normalizePlotData and build call the abstract do…
 * methods that subclasses supply and turn their exceptions into a centered message label. A
 * QCPlottingException shows its own message, while other exceptions are printed to the console;
 * initializePlot discards every exception without a message. build remembers its arguments in
 * lastSelection so RefreshPlot can reset and rebuild the same plot. ShowProgress, SetProgress and
 * showError re-invoke themselves on the UI thread, so worker threads may call them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZedGraph;
using Telerik.WinControls.UI;
using QualityControl.Enums;
using System.Windows.Forms;
using System.Drawing;
using GuiTemplates;
using Telerik.WinControls.Data;
using System.Runtime.CompilerServices;
using QualityControl.QcPanels;
using QualityControl.QCReaderNS;
using Label = System.Windows.Forms.Label;


namespace QualityControl.GUI.PlotElements
{
    /// <summary>
    /// Thrown by plot code to report a problem; the wrappers append its message to the error label.
    /// </summary>
    public class QCPlottingException : Exception
    {
        public QCPlottingException(string message) : base(message) { }
    }

    public static class DataModeExtensions
    {
        /// <summary>
        /// Collapses the array into one number. With {2, NaN, 4}, SUM gives 6 and AVG gives 6/3 =
        /// 2, because the divisor is the full length including NaN entries. PERCENT gives 200,
        /// PERCENT_NOT_NA gives 66.67 and PASSEDFILTER_COUNT gives 2. Any other mode returns NaN.
        /// </summary>
        public static float ProcessData(this DataMode dataMode, float[] data)
        {
            if (dataMode == DataMode.MEDIAN)
            {
                // Sorts the caller's array in place, so the caller sees it reordered. For an even
                // length the upper of the two middle values is taken: length 4 gives index 2. An
                // empty array makes the index lookup throw.
                Array.Sort<float>(data);
                var val = data[data.Length / 2];
                return val;
            }

            else if (dataMode == DataMode.AVG || dataMode == DataMode.SUM || dataMode == DataMode.PERCENT)
            {
                float sum = 0f;
                foreach (float d in data)
                {
                    float val = d;
                    if (!double.IsNaN(val))
                        sum += val;
                }
                if (dataMode == DataMode.SUM)
                    return sum;
                // An empty array gives 0 / 0, which is NaN, for AVG and PERCENT.
                if (dataMode == DataMode.AVG)
                    return sum / data.Length;
                if (dataMode == DataMode.PERCENT)
                    return (sum / data.Length) * 100;
            }
            else if (dataMode == DataMode.PERCENT_NOT_NA || dataMode == DataMode.PASSEDFILTER_COUNT)
            {
                int notNAcount = 0;
                foreach (float d in data)
                {
                    float val = d;
                    notNAcount += float.IsNaN(val) ? 0 : 1;
                }
                if (dataMode == DataMode.PERCENT_NOT_NA)
                    return ((float)notNAcount / (float)data.Length) * 100;
                return notNAcount;
            }

            return float.NaN;
        }
    }

  
    public abstract class AQCPlot : SplitPanelTemplate
    {
        /// <summary>
        /// Covers the whole panel and is anchored on all sides, so it stretches with the control;
        /// it carries both the loading message and error messages.
        /// </summary>
        Label errorLabel = new Label();
        string errorText = "Selected plot can not be displayed!";
        /// <summary>
        /// Set by build on every call, even when doBuild then fails; RefreshPlot does nothing while
        /// it is still null.
        /// </summary>
        protected Tuple<string[], Dictionary<string, QcKitPeptide>> lastSelection = null;
 		protected BorderlessPanel chartMainPanel = new BorderlessPanel();
        BorderlessPanel progressReportPanel = new BorderlessPanel();
        RadProgressBar progressReport = new RadProgressBar();
       

        
		 /// <summary>
		 /// The error label is added before the chart and progress panels; BringToFront in
		 /// showError lifts it above them when it is shown.
		 /// </summary>
		 public AQCPlot() : base()
        {
            chartMainPanel.Dock = DockStyle.Fill;
            chartMainPanel.BackColor = Color.White;
            progressReportPanel.BackColor = Color.White;

            Dock = System.Windows.Forms.DockStyle.Fill;
            this.SplitPanelElement.Fill.BackColor = Color.White;
            this.SplitPanelElement.Fill.GradientStyle = Telerik.WinControls.GradientStyles.Solid;

            errorLabel.Text = errorText;
            errorLabel.Location = new Point(0, 0);
            errorLabel.Size = new Size(this.Size.Width, this.Size.Height);
            this.Controls.Add(errorLabel);
            errorLabel.Visible = false;
            errorLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | AnchorStyles.Right;
            errorLabel.TextAlign = ContentAlignment.MiddleCenter;
            errorLabel.AutoSize = false;
            progressReportPanel.Controls.Add(progressReport);
            progressReport.Dock = DockStyle.Fill;
            progressReportPanel.Dock = DockStyle.Bottom;
            progressReportPanel.Height = 10;
            // The chart stays hidden until ShowProgress(false) makes it visible and hides the
            // progress bar.
            chartMainPanel.Visible = false;
            this.Controls.Add(chartMainPanel);
            this.Controls.Add(progressReportPanel);
            
            // The legend is hidden by default; ShowPlotTitle starts false and PlotTitle null.
            HideLegend = true;
        }

        /// <summary>
        /// In this method parameters for this PlotType will be initialized
        /// (e.g. fixing yAxisMin and yAxisMax values).
        /// </summary>
        /// <param name="qcRuns"></param>
        /// <param name="qcPeptides"></param>
        public void initializePlot(RunData[] qcRuns, Dictionary<string, QcKitPeptide> qcPeptides)
        {
            try
            {

                doInitializePlot(qcRuns, qcPeptides);


            }
            catch
            {
            }
        }

        public void normalizePlotData()
        {
            try
            {
                // A non-error message appears only while the label is hidden, so an earlier error
                // stays visible over this loading text.
                showError(true, false, "QC Data Loading...");
                doNormalize();
                
            }
            catch (QCPlottingException qe)
            {
                showError(true, true, qe.Message);
            }
            catch (Exception e)
            {
                // Exceptions other than QCPlottingException are printed to the console and shown
                // only with the generic error text.
                Console.WriteLine(e.ToString());
                showError(true, true, "");
            }
      }
 

        /// <summary>
        /// Perform calculations and normalizations on loaded data.
        /// </summary>
        protected abstract void doNormalize();

        /// <summary>
        /// In this method parameters for this PlotType will be initialized
        /// (e.g. fixing yAxisMin and yAxisMax values).
        /// </summary>
        /// <param name="qcRuns"></param>
        /// <param name="qcPeptides"></param>
        protected abstract void doInitializePlot(RunData[] qcRuns, Dictionary<string, QcKitPeptide> qcPeptides);

        /// <summary>
        /// Loads data for a certain QcRun and a selected set of peptides.
        /// (All Calculations and Manipualtions on values must be conducted in the doNormalize() method) 
        /// </summary>
        /// <param name="qcRun"></param>
        /// <param name="index"></param>
        /// <param name="idFilter"></param>
        protected abstract void doLoadData(RunData qcRun, int index, Dictionary<string, QcKitPeptide> idFilter);
        
        public void loadData(RunData qcRun, int index, Dictionary<string, QcKitPeptide> qcDict)
        {
            try
            {
                showError(true, false, "QC Data Loading...");
                doLoadData(qcRun, index, qcDict);

            }
            catch (QCPlottingException qe)
            {
                showError(true, true, qe.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                showError(true, true, "");
            }
        }

        protected void RefreshPlot()
        {
            // reset is called before build so the subclass can clear its chart before the same
            // runs and peptide filter are drawn again.
            if (lastSelection != null)
            {
                reset();
                build(lastSelection.Item1, lastSelection.Item2);
            }
        }

        public void build(string[] qcRuns, Dictionary<string, QcKitPeptide> idFilter)
        {
            lastSelection = new Tuple<string[], Dictionary<string, QcKitPeptide>>(qcRuns, idFilter);
            try
            {
                // Hides any loading or error label left by loadData, normalizePlotData or an
                // earlier build before drawing; a failure in doBuild shows it again.
                showError(false, false, "");
                doBuild(qcRuns, idFilter);
            }
            catch (QCPlottingException qe)
            {
                showError(true, true, qe.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                showError(true, true, "");
            }
        }

        public bool HideLegend { get; set; }

        public bool ShowPlotTitle { get; set; }

        public string PlotTitle { get; set; }

        public abstract string ToParsableString();

        public abstract void Parse(string code);

        public abstract void reset();

        public override string ToString()
        {
            return getName();
        }

        public void ShowProgress(bool showProgress)
        {
            // Called from another thread, the method re-invokes itself on the control's UI thread
            // with the same argument and returns; Invoke waits until that call finishes.
            if (InvokeRequired)
            {
                Invoke(new Action<bool>(ShowProgress), new object[] { showProgress });
                return;
            }
            try
            {
                chartMainPanel.Visible = !showProgress;
                if (!showProgress)
                {

                    // When the chart is shown again, the axis of the first
                    // GenericTELVOTROChartPanel child is reset; later children of that type are
                    // left as they are.
                    foreach (Control c in chartMainPanel.Controls)
                    {
                        if (c is ChartLib.Elements.GenericTELVOTROChartPanel)
                        {
                            (c as ChartLib.Elements.GenericTELVOTROChartPanel).resetAxis();
                            break;
                        }
                    }
                }
                progressReportPanel.Visible = showProgress;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

        }

        public void SetProgress(int percentprogress)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<int>(SetProgress), new object[] { percentprogress });
                return;
            }
            // The value goes to the bar unchanged; no range check is made here.
            progressReport.Value1 = percentprogress;
            }


        public void showError(bool show, bool isError, string message)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<bool, bool, string>(showError), new object[] { show, isError, message });
                return;
            }
            try
            {
                
                // A shown label is overwritten only by an error: another non-error message is
                // ignored until show is false.
                if (show && (isError || !errorLabel.Visible))
                {

                    // Errors are prefixed with the generic text on its own line, so an empty
                    // message still yields a readable error.
                    if (isError)
                        errorLabel.Text = errorText + "\n" + message;
                    else
                        errorLabel.Text = message;

                    errorLabel.Visible = true;
                    errorLabel.BringToFront();
                }

                else if (!show && errorLabel.Visible)
                {
                    errorLabel.Visible = false;
                }

            }
            catch (Exception e)
            {

            }

        }

        /// <summary>
        /// For specialized plots like the depletion factor in Albumin depile, 
        /// fetch additional knowledge about the samples from the dictionary.
        /// (used in generate report).
        /// </summary>
        /// <param name="rd"></param>
        /// <param name="peptides"></param>
        /// <returns></returns>
        public virtual Dictionary<string, string> generateCustomReport(RunData rd, Dictionary<string, QcKitPeptide> peptides) 
        {
            // Empty by default, so plots that do not override this add nothing to a report.
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Return a list of additional report parameters, those can be stored per sample (e.g. depletion factor).
        /// </summary>
        /// <returns></returns>
        public virtual List<string> getCustomReportFields()
        {
            return new List<string>();
        }

        public virtual bool allowExportingSimpleEnums()
        {
            return true;
        }

        public virtual RadPanel getSettingsPanel()
        {
            // null means the plot offers no settings panel.
            return null;

        }


        protected abstract void doBuild(string[] qcRuns, Dictionary<string, QcKitPeptide> idFilter);

        public abstract string getName();

        public abstract string getId();

        public abstract Enum[] getVariables();
    }
}
