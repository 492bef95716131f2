/*
 * Adds run-based hover tooltips and a user-tag editor to the QC plot base. Subclasses fill a cache
 * of RunData keyed by file path with initializeRunData and map each plot position to a file with
 * buildRunMeta. The mouse-move handler converts the pointer's x coordinate to a position, looks up
 * the run, shows its tooltip and records that position in lastIndex. The Edit User Tag menu item
 * then acts on the run at lastIndex, writes the new tag to its file and redraws the plot.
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
using ChartLib.Elements;
using QualityControl.QCReaderNS;

namespace QualityControl.GUI.PlotElements
{
     public class RunMetaTmp
    {
        String runName,userTag,comment,path;
        public RunMetaTmp(String name,String userTag, String comment, String path)
        {
            this.runName = name;
            this.userTag = userTag;
            this.comment = comment;
            this.path = path;
        }
    }

    public abstract class ARunBasedQCPlot : AQCPlot
    {
        /// <summary>
        /// Maps each plot position to a run file path; a slot stays null until buildRunMeta fills
        /// it.
        /// </summary>
        string[] runMapIndex;
        ToolTip toolTip = new TooltipTemplate(null);
        Dictionary<string, QCReaderNS.RunData> runDataCache = new Dictionary<string, QCReaderNS.RunData>();
        /// <summary>
        /// Index of the run the pointer last hovered, or -1 before any hover; the user-tag editor
        /// acts on this run.
        /// </summary>
        protected int lastIndex = -1;

        protected abstract ZedGraphControl getZedgraphControl();

        protected abstract bool IsShowPointValues();

        protected abstract void addUserToolstripItem(IEnumerable<ToolStripMenuItem> items);

        public ARunBasedQCPlot(bool useQCPlotHover = true) : base()
        {
            toolTip.UseFading = false;
            ToolStripMenuItem editUsertag = new ToolStripMenuItem("Edit User Tag");
            editUsertag.Click += editUsertag_Click;
            
            // getZedgraphControl is called from this base constructor, before the subclass
            // constructor body runs, so the override must return its control without depending on
            // that body.
            getZedgraphControl().MouseMove += ARunBasedQCPlot_MouseMove;
            getZedgraphControl().MouseLeave += ARunBasedQCPlot_MouseLeave;
            addUserToolstripItem(new[] { editUsertag });

        }

        protected QCReaderNS.RunData getRunDataEntryFromCache(string filePath)
        {
            QCReaderNS.RunData rf = null;
            if (filePath != null)
            {
                runDataCache.TryGetValue(filePath, out rf);
            }
            return rf;

        }

        protected void initializeRunData(RunData[] runData)
        {
            // A repeated file path keeps only the last RunData; the index array gets one slot per
            // run, all starting as null.
            runDataCache.Clear();
            foreach (QCReaderNS.RunData rd in runData)
            {
                runDataCache[rd.File] = rd;
            }
            runMapIndex = new string[runData.Length];
        }

        protected void buildRunMeta(RunData rd, int index)
        {
            // Indexes outside the array are ignored.
            if (index >= 0 && index < this.runMapIndex.Length)
            {
                runMapIndex[index] = rd.File;
            }
        }

        void editUsertag_Click(object sender, EventArgs e)
        {
            if (runMapIndex != null && lastIndex >= 0 && lastIndex < runMapIndex.Length)
            {
                var fileName = runMapIndex[lastIndex];

                var runData = runDataCache[fileName];

                string usertag = runData.Tag;
                usertag = usertag == null ? "" : usertag;
                SimpleTextInputForm f = QCPanel.getUserTagInputForm(usertag, this.FindForm().Icon);
                if (f.ShowDialog() == DialogResult.OK)
                {
                    usertag = f.getUserInputText();
                    runData.Tag = usertag;
                    // The new tag is stored both in the cached RunData and through QcUpdater for
                    // that file, and the updater is closed before RefreshPlot rebuilds the plot.
                    var updater = new QualityControl.QcUpdater.QcUpdater(fileName);
                    updater.updateUserTag(usertag);
                    updater.close();

                    RefreshPlot();
                }
                f.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (toolTip != null)
            {
                toolTip.Dispose();
                // Nulled so that MouseLeave, which checks for null, skips it after disposal.
                toolTip = null;
            }

            base.Dispose(disposing);
        }

        void ARunBasedQCPlot_MouseMove(object sender, MouseEventArgs e)
        {

            double XOriginal = 0f;
            double Yvalue = 0f;
            try
            {
                if (runMapIndex != null && runMapIndex.Length > 0 && runDataCache != null)
                {

                    getZedgraphControl().GraphPane.ReverseTransform(e.Location, out XOriginal, out Yvalue);
                    // Position 1 on the x axis maps to slot 0, and the value is rounded to the
                    // nearest slot and clamped into range. For example, x = 3.4 gives index 2, and
                    // x = 0.2 gives -1, which is clamped to 0.
                    var index = (int)Math.Round(XOriginal - 1, 0);
                    index = Math.Max(index, 0);
                    index = Math.Min(index, runMapIndex.Length - 1);
                    if (index >= 0 && index < runMapIndex.Length)
                    {
                        var filePath = runMapIndex[index];
                        QCReaderNS.RunData rf;
                        // A slot left null by buildRunMeta makes TryGetValue throw; the empty
                        // catch below swallows it, so no tooltip appears.
                        if (runDataCache.TryGetValue(filePath, out rf))
                        {
                            toolTip.ToolTipTitle = rf.Name;
                            string tooltip = rf.ToolTip;
                            // The tooltip is reshown only when none is showing or the pointer has
                            // moved to another run, so moving within one run does not restart the
                            // two-second display.
                            if (string.IsNullOrEmpty(toolTip.GetToolTip(getZedgraphControl())) || index != lastIndex)
                            {
                                int addHeight = IsShowPointValues() ? 65 : 10;
                                tooltip = this.getCustomToolTip(index) + tooltip;
                                toolTip.Show(tooltip + " ", getZedgraphControl(), e.X + 10, e.Y + addHeight, 2000);
                            }
                        }
                    }
                    lastIndex = index;
                }
            }
            catch
            {
            }
        }

        protected virtual string getCustomToolTip(int selectedIndex)
        {
            return "";
        }

        void ARunBasedQCPlot_MouseLeave(object sender, EventArgs e)
        {
            if (toolTip != null)
            {
                toolTip.Hide(getZedgraphControl());
            }

        }
    }



    
}
