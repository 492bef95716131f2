/*
 * Builds a grid of histograms from a sequence of arbitrary objects, plotting the fields and
 * methods marked with HistogramValue. Construction shows either a blank waiting message or a
 * loading animation. In the loading case, a thread-pool task reads every marked member of every
 * entry into HistogramData grouped by class, and buildCharts then returns to the UI thread to
 * create one panel per non-empty histogram, in order. Histograms and charts added through
 * AddChartPanel are laid out two per row, and the row heights are recomputed on resize. FlushAll
 * must precede RebuildAll, and a save bar exports all charts to PDF.
 */
using EnvironmentVariables;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using ZedGraph;

namespace ChartLib.Elements.Histograms
{
    public class HistogramMasterPanel : RadPanel, IDisposable
    {
        public event HistogramEntryProcessedHandler EntryProcessed;

        public event HistogramEntryProcessedHandler EntryProcessing;

        public event HistogramEntryProcessedHandler BucketProcessing;

        public event HistogramChartPostProcessHandler HistogramGenerated;

        public event ExportNameRequestEventHandler ExportNameRequested;

        public event ChartsFinalizingEventHandler ChartsFinalizing;

        private readonly RadPanel blankPanel;

        private readonly Label blankPanelLabel;

        private readonly RadPanel loadPanel;

        private Color[] userColors;

        private TableLayoutPanel tablePanel;

        /// <summary>
        /// Panels kept by the last buildCharts run, sorted by order; they fill the table before
        /// userCharts.
        /// </summary>
        private List<HistogramPanel> histograms;

        /// <summary>
        /// Extra charts from AddChartPanel, placed and exported after the histograms.
        /// </summary>
        private List<AChartPanel> userCharts;

        /// <summary>
        /// Enumerated twice, once by First in loadAssemblyMeta and once when bucketing, so it must
        /// yield the same items each time; Dispose sets it to null.
        /// </summary>
        private IEnumerable<object> dataEntries;

        private readonly int bins;

        private RadPanel savePanel;

        private bool shifted;

        private SoftwareVersionType softwareVersion;

        private object root;

        private object groupKey;

        /// <summary>
        /// Set by FlushAll; RebuildAll does nothing until it is set.
        /// </summary>
        private bool hasBeenFlushed;

        /// <summary>
        /// Set at the end of buildCharts; FlushAll does nothing until then.
        /// </summary>
        private bool hasBeenBuilt;

        /// <summary>
        /// The final values of shifted and softwareVersion are the arguments, and initGUI runs last
        /// so every field it reads is already set.
        /// </summary>
        public HistogramMasterPanel(IEnumerable<object> dataEntries, SoftwareVersionType softwareVersion, bool blankPage = false, Color[] userColors = null, bool shifted = false, object root = null, object groupKey = null)
        {
            blankPanel = new RadPanel();
            blankPanelLabel = new Label();
            loadPanel = new RadPanel();
            tablePanel = new TableLayoutPanel();
            histograms = new List<HistogramPanel>();
            userCharts = new List<AChartPanel>();
            savePanel = new RadPanel();
            bins = 20;
            this.shifted = true;
            this.softwareVersion = SoftwareVersionType.NONE;
            this.root = root;
            this.groupKey = groupKey;
            this.userColors = userColors;
            base.Dock = DockStyle.Fill;
            base.AutoScroll = false;
            this.shifted = shifted;
            this.dataEntries = dataEntries;
            this.softwareVersion = softwareVersion;
            initGUI(blankPage);
        }

        /// <summary>
        /// Each histogram and every GenericTELVOTROChartPanel user chart drops its content. The
        /// table is then disposed and set to null, which makes AutoFitSize return early until
        /// RebuildAll builds a new table.
        /// </summary>
        public void FlushAll()
        {
            if (!hasBeenBuilt)
            {
                return;
            }
            foreach (HistogramPanel histogram in histograms)
            {
                histogram.FlushForRebuild();
            }
            foreach (AChartPanel userChart in userCharts)
            {
                // Only GenericTELVOTROChartPanel user charts are flushed; other user charts are
                // kept as they are.
                if (userChart is GenericTELVOTROChartPanel)
                {
                    ((GenericTELVOTROChartPanel)(object)userChart).FlushForRebuild();
                }
            }
            if (tablePanel != null)
            {
                // Clearing before Dispose detaches the chart panels, so disposing the table does
                // not dispose them and RebuildAll can reuse them.
                tablePanel.Controls.Clear();
                tablePanel.Dispose();
                tablePanel = null;
            }
            hasBeenFlushed = true;
        }

        /// <summary>
        /// Rebuilds each chart from its cache, then lays out a fresh table through hookupCharts.
        /// </summary>
        public void RebuildAll()
        {
            if (hasBeenFlushed)
            {
                foreach (HistogramPanel histogram in histograms)
                {
                    histogram.RebuildFromCache();
                }
                foreach (AChartPanel userChart in userCharts)
                {
                    if (userChart is GenericTELVOTROChartPanel)
                    {
                        ((GenericTELVOTROChartPanel)(object)userChart).RebuildFromCache();
                    }
                }
                hookupCharts();
            }
        }

        /// <summary>
        /// When called from another thread, this runs itself again on the UI thread, so every
        /// control change below happens on the thread that owns the panel.
        /// </summary>
        public void initGUI(bool blankPage)
        {
            if (base.InvokeRequired)
            {
                BeginInvoke((Action<bool>)initGUI, blankPage);
                return;
            }
            var saveLabel = new LinkLabel();
            saveLabel.Text = "Save as PDF...";
            saveLabel.ActiveLinkColor = Color.FromArgb(194, 41, 42);
            saveLabel.LinkColor = Color.FromArgb(43, 152, 212);
            saveLabel.Dock = DockStyle.Fill;
            saveLabel.AutoSize = false;
            saveLabel.TextAlign = ContentAlignment.MiddleLeft;
            saveLabel.Click += saveLabel_Click;
            ((Control)(object)savePanel).Height = 30;
            savePanel.PanelElement.PanelBorder.BoxStyle = BorderBoxStyle.FourBorders;
            savePanel.PanelElement.PanelBorder.TopWidth = 1f;
            savePanel.PanelElement.PanelBorder.TopColor = GuiTemplates.TemplateColors.BORDER_LIGHT;
            ((Control)(object)savePanel).BackColor = Color.White;
            savePanel.Padding = new Padding(0, 1, 0, 0);
            ((Control)(object)savePanel).Dock = DockStyle.Bottom;
            ((Control)(object)savePanel).Controls.Add(saveLabel);
            base.Resize += HistogramMasterPanel_Resize;
            // A blank page shows only the waiting message and returns before any data load starts.
            if (blankPage)
            {
                ((Control)(object)blankPanel).Dock = DockStyle.Fill;
                blankPanelLabel.Text = "No data to display.\nPlease wait while mass spectrometer raw files are loaded for this experiment...";
                blankPanelLabel.Dock = DockStyle.Fill;
                ((Control)(object)blankPanel).Controls.Add(blankPanelLabel);
                ((Control)(object)blankPanel).Dock = DockStyle.Fill;
                blankPanelLabel.BringToFront();
                blankPanelLabel.AutoSize = false;
                ((Control)(object)blankPanel).Controls.Add(blankPanelLabel);
                base.Controls.Add(blankPanel);
                blankPanelLabel.TextAlign = ContentAlignment.MiddleCenter;
                return;
            }
            ((Control)(object)loadPanel).Controls.Clear();
            // Earlier content is removed so the loading animation is the only child until
            // buildCharts replaces it.
            base.Controls.Clear();
            var radLabel = new RadLabel();
            ((Control)(object)loadPanel).Dock = DockStyle.Fill;
            ((Control)(object)loadPanel).Controls.Clear();
            radLabel.ImageAlignment = ContentAlignment.MiddleCenter;
            ((Control)(object)radLabel).Dock = DockStyle.Fill;
            ((Control)(object)radLabel).AutoSize = false;
            radLabel.Image = ChartLib.Properties.Resources.IDLE_TELVOTRO_GIF;
            ((Control)(object)loadPanel).Controls.Add(radLabel);
            base.Controls.Add(loadPanel);
            // BeginInvoke in buildCharts needs a window handle, so without one loading waits for
            // HandleCreated. Removing before adding keeps a single subscription if initGUI runs
            // again.
            if (base.IsHandleCreated)
            {
                Task.Factory.StartNew(reportWorker_DoWork, TaskCreationOptions.AttachedToParent);
            }
            else
            {
                base.HandleCreated -= HistogramMasterPanel_HandleCreated;
                base.HandleCreated += HistogramMasterPanel_HandleCreated;
            }
        }

        private void HistogramMasterPanel_Resize(object sender, EventArgs e)
        {
            AutoFitSize();
        }

        /// <summary>
        /// Every row but the last gets a fixed share of the table width; the last row, the filler
        /// added by hookupCharts, takes what is left of the panel height. Any exception during
        /// layout is swallowed.
        /// </summary>
        private void AutoFitSize()
        {
            if (tablePanel == null)
            {
                return;
            }
            try
            {
                float remainingHeight = base.Height;
                for (int i = 0; i < tablePanel.RowStyles.Count - 1; i++)
                {
                    RowStyle rowStyle = tablePanel.RowStyles[i];
                    // Integer division: a 1000-pixel-wide table gives 1000 / 13 = 76, times 3 =
                    // 228 pixels per row.
                    rowStyle.Height = tablePanel.Width / 13 * 3;
                    remainingHeight -= rowStyle.Height;
                }
                // Example: a 600-pixel panel with two 228-pixel rows leaves 144 for the last row;
                // a negative remainder is raised to 1.
                tablePanel.RowStyles[tablePanel.RowStyles.Count - 1].Height = Math.Max(1f, remainingHeight);
                if (tablePanel != null)
                {
                    tablePanel.Invalidate();
                    tablePanel.Refresh();
                }
            }
            catch
            {
            }
        }

        private void HistogramMasterPanel_HandleCreated(object sender, EventArgs e)
        {
            Task.Factory.StartNew(reportWorker_DoWork, TaskCreationOptions.AttachedToParent);
        }

        /// <summary>
        /// These run on whichever thread calls loadHistogramData, a thread-pool thread when started
        /// from initGUI. The sender handed to handlers is always this panel, not the sender
        /// argument.
        /// </summary>
        protected void OnEntryProcessed(object sender, HistogramEntryProcessedEventArgs data)
        {
            if (this.EntryProcessed != null)
            {
                this.EntryProcessed(this, data);
            }
        }

        protected void OnEntryProcessing(object sender, HistogramEntryProcessedEventArgs data)
        {
            if (this.EntryProcessing != null)
            {
                this.EntryProcessing(this, data);
            }
        }

        protected void OnBucketProcessing(object sender, HistogramEntryProcessedEventArgs data)
        {
            if (this.BucketProcessing != null)
            {
                this.BucketProcessing(this, data);
            }
        }

        /// <summary>
        /// Loading runs on the calling thread, and buildCharts moves chart creation to the UI
        /// thread when needed.
        /// </summary>
        private void reportWorker_DoWork()
        {
            Dictionary<string, HistogramData> data = loadHistogramData(dataEntries);
            buildCharts(data);
        }

        /// <summary>
        /// Loads synchronously on the caller's thread instead of a task.
        /// </summary>
        public void loadData()
        {
            reportWorker_DoWork();
        }

        /// <summary>
        /// Null panels are ignored. The panel only appears after the next hookupCharts, which runs
        /// from buildCharts or RebuildAll.
        /// </summary>
        public void AddChartPanel(AChartPanel panel)
        {
            if (panel != null)
            {
                this.userCharts.Add(panel);
            }
        }

        /// <summary>
        /// Fills the HistogramData keyed by member name. Entries are first split into buckets of
        /// 5000 so BucketProcessing fires once per bucket: 12000 entries give buckets of 5000, 5000
        /// and 2000.
        /// </summary>
        private Dictionary<string, HistogramData> loadHistogramData(IEnumerable<object> dataEntries)
        {
            FieldInfo[] fields;
            MethodInfo[] methods;
            MethodInfo singleClassMethod;
            Dictionary<string, HistogramData> histogramData = loadAssemblyMeta(out fields, out methods, out singleClassMethod);
            List<List<object>> buckets = new List<List<object>>();
            List<object> bucket = new List<object>();
            buckets.Add(bucket);
            int bucketSize = 5000;
            foreach (object dataEntry in dataEntries)
            {
                if (bucket.Count >= bucketSize)
                {
                    bucket = new List<object>();
                    buckets.Add(bucket);
                }
                bucket.Add(dataEntry);
            }
            foreach (List<object> currentBucket in buckets)
            {
                OnBucketProcessing(this, new HistogramEntryProcessedEventArgs(currentBucket));
                foreach (object entry in currentBucket)
                {
                    OnEntryProcessing(this, new HistogramEntryProcessedEventArgs(entry));
                    string className = null;
                    // The shared class method is invoked once per entry. If it returns null,
                    // className stays null and each addValue below resolves the class through
                    // HistogramData.getClassName, which then yields an empty string.
                    if (singleClassMethod != null)
                    {
                        object classValue = singleClassMethod.Invoke(entry, null);
                        if (classValue != null)
                        {
                            className = classValue.ToString();
                        }
                    }
                    foreach (FieldInfo fieldInfo in fields)
                    {
                        // getDouble turns anything but a boxed double into NaN; NaN and infinite
                        // values are skipped, so they never create a class.
                        double fieldValue = getDouble(fieldInfo.GetValue(entry));
                        if (!double.IsNaN(fieldValue) && !double.IsInfinity(fieldValue))
                        {
                            if (className != null)
                            {
                                histogramData[fieldInfo.Name].addValue(className, fieldValue);
                            }
                            else
                            {
                                histogramData[fieldInfo.Name].addValue(entry, fieldValue);
                            }
                        }
                    }
                    foreach (MethodInfo methodInfo in methods)
                    {
                        // Marked methods are invoked with no arguments, so each must be
                        // parameterless; an exception thrown here propagates, and buildCharts is
                        // not reached.
                        double methodValue = getDouble(methodInfo.Invoke(entry, null));
                        if (!double.IsNaN(methodValue) && !double.IsInfinity(methodValue))
                        {
                            if (className != null)
                            {
                                histogramData[methodInfo.Name].addValue(className, methodValue);
                            }
                            else
                            {
                                histogramData[methodInfo.Name].addValue(entry, methodValue);
                            }
                        }
                    }
                    OnEntryProcessed(this, new HistogramEntryProcessedEventArgs(entry));
                }
            }
            return histogramData;
        }

        /// <summary>
        /// Only the runtime type of the first entry is inspected, so later entries must fit that
        /// type for GetValue and Invoke, and First throws on an empty sequence. A member gets a
        /// HistogramData only if its first HistogramValue attribute reports isShown for
        /// softwareVersion. Dictionary.Add throws when two shown members share a name.
        /// </summary>
        private Dictionary<string, HistogramData> loadAssemblyMeta(out FieldInfo[] fields, out MethodInfo[] methods, out MethodInfo singleClassMethod)
        {
            Type type = dataEntries.First().GetType();
            Dictionary<string, HistogramData> result = new Dictionary<string, HistogramData>();
            HashSet<string> classMethodNames = new HashSet<string>();
            List<FieldInfo> fieldList = new List<FieldInfo>();
            List<MethodInfo> methodList = new List<MethodInfo>();
            FieldInfo[] allFields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (FieldInfo fieldInfo in allFields)
            {
                if (!fieldInfo.IsDefined(typeof(HistogramValue), inherit: true))
                {
                    continue;
                }
                HistogramValue histogramValue = (HistogramValue)fieldInfo.GetCustomAttributes(typeof(HistogramValue), inherit: true)[0];
                if (histogramValue.isShown(softwareVersion))
                {
                    fieldList.Add(fieldInfo);
                    string classMethodName = histogramValue.getClassMethodName();
                    classMethodNames.Add(classMethodName);
                    result.Add(fieldInfo.Name, new HistogramData(histogramValue.getTitle(), classMethodName, histogramValue.getXLabel(), histogramValue.getOrder()));
                }
            }
            MethodInfo[] allMethods = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (MethodInfo methodInfo in allMethods)
            {
                if (!methodInfo.IsDefined(typeof(HistogramValue), inherit: true))
                {
                    continue;
                }
                HistogramValue histogramValue2 = (HistogramValue)methodInfo.GetCustomAttributes(typeof(HistogramValue), inherit: true)[0];
                if (histogramValue2.isShown(softwareVersion))
                {
                    methodList.Add(methodInfo);
                    string classMethodName2 = histogramValue2.getClassMethodName();
                    classMethodNames.Add(classMethodName2);
                    result.Add(methodInfo.Name, new HistogramData(histogramValue2.getTitle(), classMethodName2, histogramValue2.getXLabel(), histogramValue2.getOrder()));
                }
            }
            fields = fieldList.ToArray();
            methods = methodList.ToArray();
            singleClassMethod = null;
            // With exactly one distinct class method name, that method is resolved here once. With
            // two or more names, each value is resolved per histogram by name.
            if (classMethodNames.Count == 1)
            {
                string name = classMethodNames.ToArray()[0];
                singleClassMethod = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            return result;
        }

        /// <summary>
        /// Replaces all child controls with new histogram panels sorted by order. ChartsFinalizing
        /// fires first, with the full entry sequence.
        /// </summary>
        private void buildCharts(Dictionary<string, HistogramData> data)
        {
            if (base.InvokeRequired)
            {
                BeginInvoke((Action<Dictionary<string, HistogramData>>)buildCharts, data);
                return;
            }
            if (this.ChartsFinalizing != null)
            {
                this.ChartsFinalizing(this, new ChartsFinalizingArgs(dataEntries));
            }
            base.Controls.Clear();
            histograms.Clear();
            HistogramData[] sortedData = data.Values.ToArray();
            Array.Sort(sortedData);
            foreach (HistogramData histogramData in sortedData)
            {
                HistogramPanel histogramPanel = new HistogramPanel(shifted, true);
                histogramPanel.Root = root;
                histogramPanel.GroupKey = groupKey;
                ((Control)(object)histogramPanel).Dock = DockStyle.Fill;
                histogramPanel.setTitle(histogramData.Title);
                histogramPanel.setXLabel(histogramData.XLabel);
                // Class names are sorted so that series order, and with it the user color
                // assignment, is stable.
                string[] classNames = histogramData.ClassValues.Keys.ToArray();
                Array.Sort(classNames);
                bool hasClasses = classNames.Length > 0;
                bool anyVisible = false;
                for (int j = 0; j < classNames.Length; j++)
                {
                    // User colors apply by position only when there are no more classes than
                    // colors. For example, 3 classes with 4 colors use colors 0 to 2, while 5
                    // classes pass null for every series.
                    Color? lineColor = ((userColors != null && classNames.Length <= userColors.Length) ? new Color?(userColors[j]) : null);
                    DataSet1D ds = new DataSet1D(histogramData.ClassValues[classNames[j]].ToArray(), classNames[j], true, true, lineColor, DashStyle.Solid);
                    histogramPanel.addData(ds);
                    anyVisible |= ((Control)(object)histogramPanel).Visible;
                }
                // A histogram with no classes, or whose panel is not Visible after its data is
                // added, is dropped without raising HistogramGenerated.
                if (!hasClasses || !anyVisible)
                {
                    continue;
                }
                // Handlers see the panel before it is refreshed and its axes reset.
                OnHistogramChartProcessed(histogramData, histogramPanel);
                histograms.Add(histogramPanel);
                histogramPanel.refreshChart();
                histogramPanel.resetAxis();
            }
            // AutoFitSize sizes the new rows right away rather than waiting for a Resize.
            hookupCharts();
            base.Controls.Add(savePanel);
            AutoFitSize();
            hasBeenBuilt = true;
        }

        /// <summary>
        /// Builds a two-column grid of histograms and then user charts, adding a 300-pixel row for
        /// every second panel. For example, 5 panels start rows at indexes 0, 2 and 4, giving 3
        /// rows. A 10-pixel last row with two empty panels follows, and AutoFitSize stretches it
        /// over the remaining height.
        /// </summary>
        private void hookupCharts()
        {
            // Clearing first keeps the reused chart panels from being disposed with the old table.
            if (tablePanel != null)
            {
                tablePanel.Controls.Clear();
                tablePanel.Dispose();
            }
            tablePanel = new TableLayoutPanel();
            tablePanel.ColumnCount = 2;
            tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            tablePanel.Location = new Point(0, 0);
            tablePanel.Size = new Size(base.Width, base.Height);
            tablePanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tablePanel.Padding = new Padding(4);
            tablePanel.AutoScroll = true;
            List<RadPanel> panels = new List<RadPanel>();
            panels.AddRange(this.histograms);
            panels.AddRange(this.userCharts);
            int index = 0;
            foreach (RadPanel item in panels)
            {
                if (index % 2 == 0)
                {
                    tablePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 300f));
                }
                tablePanel.Controls.Add(item);
                index++;
            }
            tablePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 10f));
            tablePanel.Controls.Add(new GuiTemplates.BorderlessPanel(DockStyle.Fill));
            tablePanel.Controls.Add(new GuiTemplates.BorderlessPanel(DockStyle.Fill));
            base.Controls.Add(tablePanel);
            // Layout is refreshed only when the panel already has a window handle.
            if (base.IsHandleCreated)
            {
                Invalidate();
                AutoFitSize();
            }
        }

        /// <summary>
        /// Drops the entry sequence, disposes the table and clears the children, then disposes the
        /// base, swallowing exceptions at both steps.
        /// </summary>
        public void Dispose()
        {
            try
            {
                dataEntries = null;
                if (tablePanel != null)
                {
                    tablePanel.Dispose();
                }
                tablePanel = null;
                base.Controls.Clear();
            }
            catch
            {
            }
            try
            {
                base.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raised once per kept histogram, on the UI thread during buildCharts.
        /// </summary>
        private void OnHistogramChartProcessed(HistogramData d, HistogramPanel chart)
        {
            if (HistogramGenerated != null)
            {
                HistogramGenerated(this, new HistogramChartPostProcessEventArgs(chart, d));
            }
        }

        /// <summary>
        /// The suggested file name comes from ExportNameRequested handlers; the dialog is disposed
        /// after the user either confirms or cancels.
        /// </summary>
        private void saveLabel_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = System.Windows.Forms.SmartFileDialog.getSaveFileDialog("Histograms");
            saveFileDialog.FileName = OnExportNameRequested("Histograms.pdf", root);
            saveFileDialog.Filter = "Portable Document Format (*.pdf)|*.pdf|All files (*.*)|*.*";
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                save(saveFileDialog.FileName);
            }
            saveFileDialog.Dispose();
        }

        /// <summary>
        /// Handlers may change ExportFileName on the shared args, and whatever it holds after they
        /// all run is returned.
        /// </summary>
        private string OnExportNameRequested(string name, object baseEntity)
        {
            ExportNameRequestEventArgs exportNameRequestEventArgs = new ExportNameRequestEventArgs(baseEntity, name, null);
            if (ExportNameRequested != null)
            {
                ExportNameRequested(this, exportNameRequestEventArgs);
            }
            return exportNameRequestEventArgs.ExportFileName;
        }

        /// <summary>
        /// Builds a PDF with a 1024 by 640 page size. Histograms go first, each resized to 400 by
        /// 400 with its axes reset, then user charts as they are. A chart that throws is left out
        /// and the rest are still exported.
        /// </summary>
        public void save(string destination)
        {
            PDF.PDFBuilder pdfBuilder = new PDF.PDFBuilder("Scoring Report", "Fensatix");
            pdfBuilder.setPageSize(1024f, 640f);
            foreach (IChartPanel histogram in histograms)
            {
                try
                {
                    if (histogram is HistogramPanel)
                    {
                        ((Control)(HistogramPanel)(object)histogram).Size = new Size(400, 400);
                        ((HistogramPanel)(object)histogram).resetAxis();
                    }
                    pdfBuilder.add(histogram.getGraphPane());
                }
                catch
                {
                }
            }
            foreach (IChartPanel userChart in userCharts)
            {
                try
                {
                    pdfBuilder.add(userChart.getGraphPane());
                }
                catch
                {
                }
            }
            pdfBuilder.build(destination);
        }

        /// <summary>
        /// The cast is an unboxing, so only a boxed double succeeds. A boxed int such as 5, a float
        /// or a decimal throws InvalidCastException, which is caught, and like null it yields NaN,
        /// so such members never reach a histogram.
        /// </summary>
        public double getDouble(object o)
        {
            if (o != null)
            {
                try
                {
                    return (double)o;
                }
                catch
                {
                }
            }
            return double.NaN;
        }
    }
}
