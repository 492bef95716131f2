/*
 * Represents one QC run file as a tree node and works out its display text, acquisition and
 * analysis dates, annotation and the QC panels the run counts as measured. update starts
 * refreshPanelIdentification on a background task, which clears the panel set under a lock and
 * refills it through identifyMeassuredPanels. setSelectedQCPanel waits briefly for that check and
 * then recolours the node through setQCNodeEnabled. Setters that touch the control hand themselves
 * to the tree view's thread. CompareTo orders runs by acquisition date.
 */
using GuiTemplates.FileSystemTree;
using ProteomicsTools.Data;
using QualityControl.QCReaderNS;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace QualityControl.GUI.QCFileSystemNodes {
    public class HistoryEntryNode : FileSystemFileTreeNode, System.IComparable<Telerik.WinControls.UI.RadTreeNode> {
        /// <summary>
        /// Set under the lock before identification starts and cleared in its finally block;
        /// setSelectedQCPanel polls it without taking the lock.
        /// </summary>
        bool checkInProgress;
        private static System.Drawing.Image QCFILEICO;
        public readonly string Path = "";
        private string annotation;

        public bool Analysed;
        /// <summary>
        /// Holds the Path of each panel counted as measured; it is emptied at the start of every
        /// refresh.
        /// </summary>
        private HashSet<string> meassuredPanels = new HashSet<string>();
        private RunData rMeta;
        private DateTime? aquDate = null;
        private DateTime? anaDate = null;
        private bool enabledQCNode = true;

        public HistoryEntryNode(string path) : base(path) {
            Text = new System.IO.FileInfo(path).Name;
            Path = path;
            Visible = false;
        }

        public override Image getFileIcon(string path) {
            // Static, so the bitmap is built once and shared by every node.
            if (QCFILEICO == null)
                QCFILEICO = Properties.Resources.RUN_TREE_ICO.ToBitmap();
            return QCFILEICO;
        }

        public void refreshPanelIdentification() {
            // Serialises concurrent refreshes so one call's Clear cannot interleave with another
            // call's refill of meassuredPanels.
            lock (UPDATE_LOCK) {
                meassuredPanels.Clear();
                checkInProgress = true;
                identifyMeassuredPanels();
            }

        }

        readonly object UPDATE_LOCK = new object();

        public void setQCNodeEnabled(bool enabled) {
            
            // Off the UI thread the method re-runs itself synchronously on the tree view's thread;
            // with no tree view attached it sets the values directly.
            if (TreeView != null && TreeView.InvokeRequired) {
                TreeView.Invoke(new Action<bool> (setQCNodeEnabled), enabled);
                return;
            }
            
            enabledQCNode = enabled;
            ForeColor = enabledQCNode ? System.Drawing.Color.Black : Color.LightBlue;
        }

        public bool isEnabledQCNode() {
            return enabledQCNode;
        }

        /// <summary>
        /// Hides the base Text, so assignments made through this type go through setText, but
        /// assignments through a base-typed reference do not.
        /// </summary>
        public string Text {
            get {
                return base.Text;
            }
            set {
                setText(value);
            }
        }

        public int CompareTo(Telerik.WinControls.UI.RadTreeNode node) {
            if (node is HistoryEntryNode) {
                HistoryEntryNode casted = (HistoryEntryNode)node;

                // Runs with no acquisition date sort before dated runs. When both dates are
                // missing the runs compare as equal.
                if (aquDate.HasValue && casted.aquDate.HasValue) {
                    return aquDate.Value.CompareTo(casted.aquDate.Value);
                }
                if (!aquDate.HasValue) {
                    return casted.aquDate.HasValue ? -1 : 0;
                }
                if (!casted.aquDate.HasValue) {
                    return 1;
                }
                return 0;

            } else {
                // Any node that is not a HistoryEntryNode makes this node sort after it.
                return 1;
            }
        }

        public override void update() {
            // AttachedToParent makes an enclosing task, if there is one, wait for this refresh to
            // finish.
            Task.Factory.StartNew(refreshPanelIdentification, TaskCreationOptions.AttachedToParent);
        }

        private void setText(string text) {
            
            if (TreeView != null && TreeView.InvokeRequired) {
                TreeView.Invoke(new Action<string>(setText), text);
                return;
            }

            int retries = 0;
            bool retry = true;
            // Up to 10 attempts 200 ms apart; after the last failure the text stays as it was and
            // no error is raised.
            while (retry && retries < 10) {
                try {
                    base.Text = text;
                    // 14 px per line plus 1, with a floor of 16: the three-line run text gives 43,
                    // while a single line gives 15 and is raised to 16.
                    int requiredheight = Math.Max(14 * text.Split('\n').Length + 1, 16);
                    ItemHeight = requiredheight;
                    retry = false;
                } catch (Exception ex) {
                    System.Threading.Thread.Sleep(200);
                    retries++;
                }
            }
        }

        /// <summary>
        /// will try to wait up to 1s for any check in progress to complete and then check whether the identified panel was measured
        /// </summary>
        public void setSelectedQCPanel(string selectedPanel) {
            // Skipped for a null panel; otherwise it waits at most 10 × 100 ms and then uses
            // whatever panels have been collected so far.
            for (int i = 0; checkInProgress && i < 10 && selectedPanel != null; i++) {
                Thread.Sleep(100);
            }
            // A null selection enables the node whatever panels were found.
            setQCNodeEnabled(selectedPanel == null || meassuredPanels.Contains(selectedPanel));
        }

        /// <summary>
        /// returns if panel was measured or can be measured with the currently opened panel (or freePanelMode)
        /// </summary>
        public bool wasPanelMeassured(string selectedPanel) {
            return meassuredPanels.Contains(selectedPanel);
        }

        public DateTime? AnalysisDate {
            get { return anaDate; }
        }

        public DateTime? AquisitionDate {
            get { return aquDate; }
        }

        public string Annotation {
            get { return annotation; }
        }

        public MethodType Method { set; get; }

        private void identifyMeassuredPanels() {

            try {
                if (EnvironmentVariables.FileUtil.waitForFileToGetAvailable(Path, 10)) {
                    QCReader reader = new QCReader("");
                    rMeta = reader.getRunData(Path);

                    // The text and dates change only when the name and both date strings are
                    // non-empty; a date that fails to parse keeps its earlier value.
                    if (rMeta != null && !string.IsNullOrEmpty(rMeta.Name) && !string.IsNullOrEmpty(rMeta.AnalysisDate) && !string.IsNullOrEmpty(rMeta.AcquisitionDate)) {

                        DateTime date;
                        if (EnvironmentVariables.Util.TrySafeParseDateTime(rMeta.AcquisitionDate, out date)) {
                            aquDate = date;
                        }

                        if (EnvironmentVariables.Util.TrySafeParseDateTime(rMeta.AnalysisDate, out date)) {
                            anaDate = date;
                        }

                        // A blank or whitespace tag is stored as null.
                        annotation = string.IsNullOrWhiteSpace(rMeta.Tag) ? null : rMeta.Tag;

                        string s = "Acquisition Date: " + rMeta.AcquisitionDate;
                        s += "\nAnalysis Date: " + rMeta.AnalysisDate;
                        s += "\nRaw File Name: " + rMeta.Name;
                        setText(s);
                    }


                    if (rMeta != null) {
                        Method = rMeta.Method;

                        //extract the couple of qcAssays
                        List<QCAssay> qcAssays = reader.getQCAssayEntries(Path, null);
                        List<QCManager.QCPanelFile> qcPanels = QCManager.getInstance().getAllQCPanels();

                        HashSet<string> peptideIdsMeasured = new HashSet<string>();
                        foreach (QCAssay assay in qcAssays) {
                            peptideIdsMeasured.Add(string.Intern(assay.MId));
                        }

                        foreach (QCManager.QCPanelFile panel in qcPanels) {
                            //check which peptides were measured
                            int matches = 0;
                            foreach (string panelEntry in panel.Peptides.Keys) {
                                if (peptideIdsMeasured.Contains(panelEntry)) {
                                    matches++;
                                }
                            }
                            // For example, 2 of 4 panel peptides gives 0.5 and counts, while 1 of
                            // 4 gives 0.25 and does not. A panel with no peptides gives NaN, which
                            // fails the test.
                            double ratio = (double)matches / (double)panel.Peptides.Count;

                            // In PanelFreeQC mode every panel counts as measured, whatever the
                            // ratio.
                            if (ratio >= 0.5 || QCManager.getInstance().PanelFreeQC) {
                                meassuredPanels.Add(panel.Path);
                            }

                        }
                    }
                }
            } catch (Exception ex) {
            } finally {
                checkInProgress = false;
                Analysed = true;
            }

        }

    }
}
