/*
 * Shows a history tree of analysed QC runs, a list of QC panels, a tree of QC variables built from
 * a GUI compiler, and the plots for the current selection. Changing the run, variable or panel
 * selection leads to buildPlots or initializeQcPlotBuilder. These start one background worker per
 * plot: it reads the ordered runs, loads each run, normalizes the data, and then builds the plot
 * on the UI thread. Exporting uses a separate worker that writes a separated-text report of the
 * same runs. lastPlots, the cached panel peptides in lastPanelSelection and the worker lists are
 * shared by these paths. The QC manager singleton must be built in the constructor before any
 * other member asks for it. Reading the run repository is deferred until the first SetFocus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using EnvironmentVariables;

using GuiTemplates.VersionedContextMenuControls;
using Telerik.WinControls.UI;
using QualityControl.QCReaderNS;
using KitFilePackageManagement;
using ProteomicsTools.Data.TransitionMeasurement;
using GuiTemplates;
using ReportableInterface.Export;
using System.Collections;
using MessageLoggerNS;
using Telerik.WinControls;
using QualityControl.QCWriter.Text;
using QualityControl.GUI.PlotElements;
using GuiTemplates.GenericTreeFiltering.Filtering;
using QualityControl.QcPanels;
using QualityControl.GUI.TreeFilter;
using GuiTemplates.GenericTreeFiltering;
using GuiTemplates.GenericTreeFiltering.Filtering.AbstractFilter;
using QualityControl.Enums;
using SmartAssembly.ReportUsage;

namespace QualityControl.GUI
{
    /// <summary>
    /// Plugs into the menu panel base by overriding SetFocus and MinimumVersion. Every handler that
    /// touches controls marshals back to the UI thread with Invoke before doing so.
    /// </summary>
    public class QCPanel : GuiTemplates.BGSGUIDesign.TELVOTROMenuPanel
    {
        /// <summary>
        /// Will allow to read qc templates independent from a selected panel
        /// </summary>
        public bool PanelIndependentQC { get; set; }

        /// <summary>
        /// True, if this model is used for the QuiC Gui.
        /// Omits the panel name from the export file name
        /// </summary>
        public bool IsQuiC { get; set; }

        /// <summary>
        /// Carries a kit file and a compiler to RequestingQCDefinition handlers. A handler may
        /// replace Compiler; RequestGuiCompiler takes the new value unless it is null.
        /// </summary>
        public class RequestingQCDefinitionEventArgs : EventArgs {
            public readonly string KitFile;
            public AQCGuiCompiler Compiler;
            public RequestingQCDefinitionEventArgs(string kitFile, AQCGuiCompiler compiler) {
                KitFile = kitFile;
                Compiler = compiler;
            }
        }
        /// <summary>
        /// Signature of the handlers that RequestGuiCompiler calls before the panel editor opens.
        /// </summary>
        public delegate void RequestingQCDefinitionEvent(object sender, RequestingQCDefinitionEventArgs args);
        /// <summary>
        /// Raised only when a panel is edited. Without subscribers the default compiler passed to
        /// the constructor is used.
        /// </summary>
        public event RequestingQCDefinitionEvent RequestingQCDefinition;

        /// <summary>
        /// Holds the inputs of one background job. The first constructor sets up a plot build, with
        /// plot set and plots, writer and format null. The second sets up a report export, with
        /// plots, writer and format set and plot null.
        /// </summary>
        public class QCBackgroundWorker : BackgroundWorker
        {
            //only used by reporters
            public string[] SelectedRuns;
            /// <summary>
            /// Panel peptides keyed by identifier, or null when no panel is selected; null means no
            /// peptide filtering in either job.
            /// </summary>
            public readonly Dictionary<string, QcKitPeptide> selectedPeptides;
            public readonly AQCPlot plot;
            public readonly AQCPlot[] plots;
            public readonly ITextWriteStrategy writer;
            public readonly AFormatStrategy format;

            /// <summary>
            /// Used by initializeQcPlotBuilder. qcBuilder_DoWork later overwrites SelectedRuns with
            /// the run files in processing order.
            /// </summary>
            public QCBackgroundWorker(AQCPlot plot, string[] selectedRuns, Dictionary<string, QcKitPeptide> selectedPeptides) {
                this.plot = plot;
                SelectedRuns = selectedRuns;
                this.selectedPeptides = selectedPeptides;
            }
            /// <summary>
            /// Used by initializeQcReporter; reportBuilder_DoWork reads plots, writer and format
            /// from here.
            /// </summary>
            public QCBackgroundWorker(AQCPlot[] plots, string[] selectedRuns, Dictionary<string, QcKitPeptide> selectedPeptides, ITextWriteStrategy writer, AFormatStrategy format) {
                this.plots = plots;
                SelectedRuns = selectedRuns;
                this.selectedPeptides = selectedPeptides;

                this.writer = writer;
                this.format = format;
            }
        }
#pragma warning disable 1591
        #region DesignerImports
        private Telerik.WinControls.UI.RadPanel plottingPanel;
        private AQCGuiCompiler guiCompiler;
        private Image softwareIco;
        private string repository;

        private Dictionary<string, QCFileSystemNodes.InstrumentNode> pathNodes = new Dictionary<string, QCFileSystemNodes.InstrumentNode>();
        //upon selecting a qc file, this dictionary will be filled with all matching qc analyses history nodes
        private Dictionary<string, List<QCFileSystemNodes.HistoryEntryNode>> panelMatchingNodes = new Dictionary<string, List<QCFileSystemNodes.HistoryEntryNode>>();
        //when generating, this dictionary will store the selected panel peptides with the user model idenitfier as key
        private Dictionary<string, HashSet<string>> qcPanelPeptides = new Dictionary<string, HashSet<string>>(); 
        /// <summary>
        /// The same filter instance is handed to filterPanel. Changing its SelectedPanel through
        /// setQCPanelHistoryFilter changes which history entries the next filter pass shows.
        /// </summary>
        private SelectedPanelFilter selectedPanelFilter = new SelectedPanelFilter();
        private CustomTreeFilterPanel filterPanel;
        /// <summary>
        /// Both user tag items share editUserTagItem_Click, so tagging works the same from a folder
        /// or a file context menu.
        /// </summary>
        readonly VersionedMenuItem
            folder_editUserTagItem = new VersionedMenuItem("Edit User Tag", unchecked((SoftwareVersionType)(-1))),
            file_editUserTagItem = new VersionedMenuItem("Edit User Tag", unchecked((SoftwareVersionType)(-1)));

        
        /// <summary>
        /// Bound to the Delete key. It is enabled or disabled by checkPanelListContextMenu each
        /// time the menu opens or a key is pressed.
        /// </summary>
        readonly VersionedMenuItem
            mnu_deleteQCPanel = new VersionedMenuItem("Remove (Del)", unchecked((SoftwareVersionType)(-1)), Keys.Delete);
        /// <summary>
        /// Hosts the plots as split panels; buildPlots replaces its panels and hides it when no run
        /// is selected.
        /// </summary>
        readonly RecursiveAutoSplitContainer plotMasterPanel = new RecursiveAutoSplitContainer(Orientation.Horizontal);
        List<BackgroundWorker> qcBuilderList = new List<BackgroundWorker>();
        /// <summary>
        /// Covers the main content while the repository has no instrument folders; see
        /// readRepository and addPathToMonitor.
        /// </summary>
        private BorderlessPanel emptyPanel = new BorderlessPanel();

        VersionedContextMenu qcPanelContextMenu;
        
        //thread saftey handling
        List<BackgroundWorker> plotBuildThreadList = new List<BackgroundWorker>();
        /// <summary>
        /// Report workers are added when started and removed in reportBuilder_RunWorkerCompleted.
        /// </summary>
        List<BackgroundWorker> plotReportThreadList = new List<BackgroundWorker>();
        SoftwareVersionType softwareVersion = unchecked((SoftwareVersionType)(-1));
        /// <summary>
        /// Set when loadQCTree starts, so that SetFocus reads the repository only on its first
        /// call.
        /// </summary>
        bool qcTreeInitialized = false;
        RadLabel treeLoadingLabel = new RadLabel();
        /// <summary>
        /// Plots currently shown. buildGUI disposes the entries that the compiler being built does
        /// not contain, and runsTree_SelectedNodesChanged restarts these plots when the run
        /// selection changes.
        /// </summary>
        List<AQCPlot> lastPlots = new List<AQCPlot>();
        /// <summary>
        /// Cache for getSelectedQCpeptides. It is reset to null whenever the panel selection or the
        /// history filter changes, so the next call merges the peptides again.
        /// </summary>
        Dictionary<string, QcKitPeptide> lastPanelSelection = null;
        #endregion

        /// <summary>
        /// 
        /// </summary>
        /// <param name="softwareVersion">current version of Software</param>
        /// <param name="qcRepository">path of main repository (top level repository of the load path supplier)</param>
        /// <param name="guiCompiler">compiler to instantiate and commonly define plots to visualize the template selected by the user</param>
        /// <param name="qcValueEnumType">enum type of the qc values</param>
        /// <param name="softwareIco">softare ico, will be added to the ico list and shown next to the qc file name</param>
        /// <param name="allowPanelFreeQc">allows qc without a selected panel</param>
        /// <param name="qcPanelStore">locations of the qc panels</param>
        public QCPanel(SoftwareVersionType softwareVersion, string qcRepository, AQCGuiCompiler guiCompiler, Type qcValueEnumType, Image softwareIco, bool allowPanelFreeQc, params string[] qcPanelStore) {
            repository = qcRepository;
            // The filter methods are passed in this order. selectedPanelFilter is kept in a field
            // so the selected panel can be changed later.
            filterPanel = new CustomTreeFilterPanel(new AbstractFilterMethod[] {
                new BasicNodeTextFilter(), selectedPanelFilter, new AnalysisDateFilter(), new AquisitionDateFilter(), new HasAnnotationFilter(), new UserTagTextFilter() });

            // Checked before the QC manager is built, so a wrong type stops construction before
            // any shared state is created.
            if (!qcValueEnumType.IsEnum) throw new Exception("qcValueEnumType must be type of Enum");
            
            // Must run before every getInstance call below and in the other methods, because they
            // all read this singleton.
            QCManager.buildInstance(qcRepository, qcValueEnumType, qcPanelStore);
            QCManager.getInstance().PanelFreeQC = allowPanelFreeQc;

            this.softwareVersion = softwareVersion;
            // Created here rather than in InitializeComponent, which already sets its dock, border
            // and multi-select and adds it to runsGroupBox; this line therefore has to come before
            // InitializeComponent.
            runsTree = new QCFileSystemNodes.QCFileSystemTree(softwareVersion, new QCFileSystemNodes.QCFileSystemNodeFactory());

            runsTree.FilterRefeshRequired += runsTree_FilterRefeshRequired;
            runsTree.getFolderContextMenu().TryAdd(folder_editUserTagItem, 0);
            runsTree.getFileContextMenu().TryAdd(file_editUserTagItem);
            runsTree.LoadingComplete += RunsTree_LoadingComplete;

            // Creates panelsList, qcVariablesTree, the split containers and addQCPanelLink. Every
            // event subscription on those controls must come after this call.
            InitializeComponent();
            plotMasterPanel.Dock = DockStyle.Fill;
            qcPanelContextMenu = new VersionedContextMenu(softwareVersion);
            // Only the delete item is kept in a field, because only its enabled state is updated
            // later; the edit item is created with the ZEN version type.
            VersionedMenuItem mnu_editQCPanel = new VersionedMenuItem("Edit", SoftwareVersionType.ZEN, null);
            qcPanelContextMenu.TryAdd(mnu_deleteQCPanel);
            qcPanelContextMenu.TryAdd(mnu_editQCPanel);

            mnu_editQCPanel.Click += mnu_editQCPanel_Click;
            mnu_deleteQCPanel.Click += mnu_deleteQCPanel_Click;
            panelsList.MouseUp += panelsList_MouseUp;
            panelsList.KeyDown += panelsList_KeyDown;

            // Its text stays behind plotMasterPanel and becomes visible when buildPlots or
            // initializeQcPlotBuilder hides the plots.
            plottingPanel = new RadPanel();
            plotSplitPanel.Padding = new Padding(1);


            plottingPanel.Dock = DockStyle.Fill;
            plottingPanel.Controls.Add(plotMasterPanel);
            plottingPanel.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            plottingPanel.Text = "No data to display!";
            var noMarginPanel = new NoInternalBordersPanel();
            noMarginPanel.Controls.Add(plottingPanel);
            plotSplitPanel.Controls.Add(noMarginPanel);

            this.guiCompiler = guiCompiler;
            treeLoadingLabel.Dock = DockStyle.Fill;
            treeLoadingLabel.Visible = false;
            treeLoadingLabel.ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            treeLoadingLabel.Dock = DockStyle.Fill;
            treeLoadingLabel.AutoSize = false;
            treeLoadingLabel.Image = Properties.Resources.LOADING_GIF;
            treeLoadingLabel.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            // The leading line breaks push the text below the centred loading image.
            treeLoadingLabel.Text = "\n\n\n\n\n\n\n\n\n\n\nLoading QC History...";

            runsGroupBox.Controls.Add(treeLoadingLabel);


            qcVariablesTree.AllowArbitraryItemHeight = true;
            qcVariablesTree.SelectedNodeChanged += selectedNodeChanged;
            qcVariablesTree.ShowNodeToolTips = true;

            addQCPanelLink.Click += addQCPanelLink_Click;

            // Category images are indexed by category, so their order has to match the categories;
            // the software icon fills three of the positions.
            QCGroupNode.categoryImages = new Image[] {
                Properties.Resources.SP_ICO.ToBitmap(),
                Properties.Resources.LC_ICO.ToBitmap(),
                Properties.Resources.EI_ICO.ToBitmap(),
                Properties.Resources.MS_ICO.ToBitmap(),
                softwareIco,
                Properties.Resources.IRT_ICO.ToBitmap(),
                Properties.Resources.EI_ICO.ToBitmap(),
                Properties.Resources.SP_ICO.ToBitmap(),
                softwareIco,
                Properties.Resources.SP_ICO.ToBitmap(),
                softwareIco,
            };

            runsTree.SelectedNodesChanged += runsTree_SelectedNodesChanged;
            folder_editUserTagItem.Click += editUserTagItem_Click;
            file_editUserTagItem.Click += editUserTagItem_Click;

            exportQcReportLink.Click += exportQcReportLink_Click;
            this.softwareIco = softwareIco;

            // Multi-select lets two variables be picked together, which buildPlots turns into a
            // single dot plot.
            qcVariablesTree.MultiSelect = true;

            // Single selection here. getSelectedQCpeptides still merges over SelectedItems, which
            // therefore holds at most one panel.
            panelsList.MultiSelect = false;
            panelsList.VisualItemFormatting += panelsList_VisualItemFormatting;
            panelsList.SelectedIndexChanged += panelsList_SelectedIndexChanged;

            panelsList.ListViewElement.BackColor = Color.White;
            panelsList.AllowEdit = false;
            panelsList.AllowRemove = false;

            // The run tree is filtered again whenever the filter settings change and whenever a
            // node is added, so newly loaded runs follow the current filter.
            filterPanel.FilterChanged += filterPanel_FilterChanged;
            filterPanel.Dock = DockStyle.Bottom;
            filterPanel.Height = 85;
            runsTree.NodeAdded += runsTree_NodeAdded;

            runsGroupBox.Controls.Add(filterPanel);

            emptyPanel.Visible = false;
            emptyPanel.Location = new Point(1, 1);
            // Sized one pixel inside mainContentPanel on every side and anchored on all four
            // sides, so it keeps covering the content when the control is resized.
            emptyPanel.Size = new Size(mainContentPanel.Width - 2, mainContentPanel.Height - 2);
            emptyPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            emptyPanel.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            emptyPanel.Text = "No data is available.\nAnalyse runs first to view QC readouts.";

            mainContentPanel.Controls.Add(emptyPanel);
            // Fills the variable tree from the default compiler, so variables are listed before
            // any panel is chosen.
            buildGUI(this.guiCompiler);
            // Runs in the background; the list is filled later by setQCPanels on the UI thread.
            loadQcPanels();
            QCManager.getInstance().QCPanelListRefreshRequested += QCPanel_QCPanelListRefreshRequested;

            // In panel-free mode the history filter gets a null panel and the panel list is
            // collapsed. An exported file name then leaves out any panel name.
            if (allowPanelFreeQc) {
                PanelIndependentQC = true;
                setQCPanelHistoryFilter(null);
                panelListSplitPanel.Collapsed = true;
            }

            // Removing the handler before adding it keeps a single subscription even if this code
            // runs more than once.
            this.qcVariablesTree.ToolTipTextNeeded -= QCPanel_ToolTipTextNeeded;
            this.qcVariablesTree.ToolTipTextNeeded += QCPanel_ToolTipTextNeeded;
        }

        /// <summary>
        /// Applies the shared tooltip template to every tooltip of the variable tree.
        /// </summary>
        private void QCPanel_ToolTipTextNeeded(object sender, ToolTipTextNeededEventArgs e)
        {
            TooltipTemplate.ToTemplateSettings(e.ToolTip);
        }

        /// <summary>
        /// Reading runs on a long-running task so the UI stays responsive; the flag is set before
        /// the task starts so a second SetFocus does not start another read.
        /// </summary>
        public void loadQCTree() {
            qcTreeInitialized = true;
            Task.Factory.StartNew(readRepository, TaskCreationOptions.LongRunning | TaskCreationOptions.AttachedToParent);
        }

        private void panelsList_KeyDown(object sender, KeyEventArgs e) {
            // The delete item's enabled state is refreshed first, so the Delete shortcut is only
            // routed when the selected kit may be removed.
            checkPanelListContextMenu();
            qcPanelContextMenu.TryButtonClick(e, softwareVersion);
        }
        private void mnu_deleteQCPanel_Click(object sender, EventArgs e) {
            // checkRemoveQCPanel checks again whether removal is allowed and asks for confirmation
            // before anything is changed.
            if (checkRemoveQCPanel()) {
                removeQCPanel();
            }
        }
        /// <summary>
        /// Updates the user tag of selected QC Runs
        /// </summary>
        private void editUserTagItem_Click(object sender, EventArgs e) {
            // With one run selected, the input replaces that run's tag. With several, the new tag
            // is added on its own line to each run whose tag does not already contain it, ignoring
            // case. For example, with new tag "calib", a run tagged "Lot A" becomes "Lot
            // A\ncalib", while a run tagged "Lot A\nCalib" is left untouched.
            List<QCFileSystemNodes.HistoryEntryNode> qcNodes = getSelectedHistoryNodes();
            if (qcNodes != null) {
                // With several runs selected the dialog starts empty, because their tags may
                // differ.
                string oldTag = "";
                if (qcNodes.Count == 1 && qcNodes[0].Annotation != null)
                    oldTag = qcNodes[0].Annotation;
                SimpleTextInputForm inputForm = getUserTagInputForm(oldTag, this.FindForm().Icon);

                if (inputForm.ShowDialog() == DialogResult.OK) {
                    string newTag = inputForm.getUserInputText();
                    if (qcNodes.Count == 1) {
                        // Each update opens the run's QC file, writes the tag and closes the file
                        // before the next run is handled.
                        QcUpdater.QcUpdater qcUpdater = new QcUpdater.QcUpdater(qcNodes[0].File);
                        qcUpdater.updateUserTag(newTag);
                        qcUpdater.close();
                    } else {
                        foreach (var qcNode in qcNodes) {
                            string value = qcNode.Annotation != null ? qcNode.Annotation.Trim() : "";
                            // An empty or whitespace-only tag gets the new tag with no leading
                            // line break.
                            if (!value.ToLower().Contains(newTag.ToLower())) {
                                value = value + (String.IsNullOrWhiteSpace(value) ? "" : "\n") + newTag;
                                QcUpdater.QcUpdater qcUpdater = new QcUpdater.QcUpdater(qcNode.File);
                                qcUpdater.updateUserTag(value);
                                qcUpdater.close();
                            }
                        }
                    }
                }
                // Disposed whether the dialog was accepted or cancelled.
                inputForm.Dispose();
            }
        }

        private void runsTree_FilterRefeshRequired(object sender, EventArgs e) {
            // With no panel selected, the call below only resets the cached peptide selection,
            // because its panel branch needs a selected item.
            if (this.panelsList.SelectedItem == null) {
                panelsList_SelectedIndexChanged(null, null);
                return;
            }
            // Reapplies the selected panel to the history filter after the tree asked for a filter
            // refresh.
            setQCPanelHistoryFilter(((QCPanelFileNode)panelsList.SelectedItem).FilePath);
        }

        /// <summary>
        /// Opens an input form for qc run annotations
        /// </summary>
        public static SimpleTextInputForm getUserTagInputForm(string comment, System.Drawing.Icon icon) {
            // The existing tag is trimmed before it is shown. userTagRegex limits the input to
            // text without <, > or &.
            comment = comment.Trim();
            SimpleTextInputForm inputForm = new SimpleTextInputForm("Add user annotation", comment, userTagRegex, true, true) {
                NullText = "enter run annotation...",
                Height = 160,
                Icon = icon,
                AcceptButton = null, //by intention, there should not be a default key! user wants to use 'return' for linebreaks
                ShowInTaskbar = false
            };
            return inputForm;
        }

        private void exportQcReportLink_Click(object sender, EventArgs e) {
            // Export is allowed with a selected panel or in panel-free mode; otherwise only an
            // info line is logged.
            if (this.panelsList.SelectedItem != null || PanelIndependentQC) {
                SaveFileDialog sfd = SmartFileDialog.getSaveFileDialog(this.GetType().Name);
                string translookupFileKey = "";
                string runCount = "0 Runs_";

                // Every selected run with an acquisition date is exported here, including runs
                // without an analysis date that the plots leave out. The ordered runs give the
                // date range for the file name.
                var selectedRuns = QCReaderNS.RunData.orderRuns(getSelectedHistoryFiles(getSelectedHistoryNodes()).ToArray());

                // For example, with a panel "P" and three runs whose dates parse, the name is
                // "P_QcData_<first>_<last>_3 Runs_". If either date fails to parse, the date part
                // is left empty. With no runs the name ends in "0 Runs_".
                if (selectedRuns.Length > 1) {
                    DateTime firstDate, lastDate;
                    if (Util.TrySafeParseDateTime(selectedRuns[0].AcquisitionDate, out firstDate)
                        && Util.TrySafeParseDateTime(selectedRuns[selectedRuns.Length - 1].AcquisitionDate, out lastDate))
                        translookupFileKey = Util.getTimeStampString(firstDate) + "_" + Util.getTimeStampString(lastDate) + "_";
                    runCount = selectedRuns.Length + " Runs_";
                } else if (selectedRuns.Length == 1){
                    DateTime date;
                    if (Util.TrySafeParseDateTime(selectedRuns[0].AcquisitionDate, out date))
                        translookupFileKey = Util.getTimeStampString(date) + "_"; 
                    runCount = selectedRuns.Length + " Runs_";
                }

                // For the QuiC GUI, or when no panel is selected, the panel name is left out of
                // the file name.
                if (this.panelsList.SelectedItem != null && !IsQuiC)
                    sfd.FileName = panelsList.SelectedItem.Text + "_QcData_" + translookupFileKey + runCount;
                else
                    sfd.FileName = "QcData_" + translookupFileKey + runCount;

                // All three choices are written with the same writer; the chosen file name is
                // handed to ExportFormatStrategy.
                sfd.Filter = "Tab Separated XLS Files (*.xls)|*.xls|TSV Files (*.tsv)|*.tsv|CSV Files (*.csv)|*.csv";
                ITextWriteStrategy writer = null;

                AFormatStrategy format = null;
                if (sfd.ShowDialog() == DialogResult.OK) {
                    UsageCounter.ReportUsage("[QC] Export QC Report");
                    exportProgressBar.Visible = true;
                    exportProgressBar.Value1 = 1;

                    format = new ExportFormatStrategy(sfd.FileName);
                    writer = new QCWriter.Text.QcTextWriter(format);

                    //store plots in dictionary by their ids. export is really slow and need to generate values
                    //for every plot
                    Dictionary<string, AQCPlot> plots = new Dictionary<string, AQCPlot>();
                    foreach (object node in qcVariablesTree.Nodes) {
                        if (node is QCGroupNode) {
                            foreach (RadTreeNode childNode in (node as RadTreeNode).Nodes) {
                                foreach (QualityControl.GUI.PlotElements.AQCPlot p in ((QCPlotSupportingNode) childNode).getSupportedPlots()) {
                                    if (!plots.ContainsKey(p.getId()))
                                        plots[p.getId()] = p;
                                }
                            }
                        }
                    }
                    // The report is written on a background worker; this handler returns right
                    // after starting it.
                    initializeQcReporter(plots, writer, format);
                }
                // The dialog is disposed whether or not a file was chosen.
                sfd.Dispose();
                return;
            }
            MessageLogger.getInstance().logLine("No Qc Panel selected", ErrorLevel.INFO, MessageType.INFORMATION);
        }

        /// <summary>
        /// Besides reloading the panel list, the history tree matches its entries against the new
        /// panels again.
        /// </summary>
        private void QCPanel_QCPanelListRefreshRequested(object sender, EventArgs e) {
            loadQcPanels();
            runsTree.refreshPanelHistoryMatching();
        }
        private void runsTree_NodeAdded(object sender, Telerik.WinControls.UI.RadTreeViewEventArgs e) {
            // A newly loaded run node passes through the current filter like the existing ones.
            this.filterPanel_FilterChanged(null, null);
        }
        private void filterPanel_FilterChanged(object sender, EventArgs e) {
            filterPanel.Filter(runsTree);
        }

        private void panelsList_VisualItemFormatting(object sender, ListViewVisualItemEventArgs args) {
            // The panel's comment becomes the item's tooltip.
            args.VisualItem.ToolTipText = ((QCPanelFileNode)args.VisualItem.Data).Comment;
        }

        private void panelsList_MouseUp(object sender, MouseEventArgs e) {
            // The menu only opens when it has items; the delete item's enabled state is refreshed
            // first.
            if (e.Button == MouseButtons.Right && qcPanelContextMenu.Items.Count > 0) {
                checkPanelListContextMenu();
                qcPanelContextMenu.Show(this.panelsList, e.Location);
            }
        }
        private void checkPanelListContextMenu() {
            mnu_deleteQCPanel.Enabled = allowRemoveOfSelectedQCKit();
        }
        /// <summary>
        /// Removal is allowed only for a selected panel file that is not an HRM kit and whose
        /// export version is not newer than this software. The kit file is opened each time this
        /// check runs.
        /// </summary>
        private bool allowRemoveOfSelectedQCKit() {
            bool allowRemove = false;
            string filePath = this.panelsList.SelectedItem != null && this.panelsList.SelectedItem is QCPanelFileNode ? ((QCPanelFileNode) this.panelsList.SelectedItem).FilePath : null;
            if (filePath != null) {
                KitFileManager kfile = new KitFileManager(filePath);
                allowRemove = !kfile.isHRMKit() && this.softwareVersion >= kfile.getExportVersion();
            } else allowRemove = false;
            return allowRemove;
        }
        /// <summary>
        /// Will raise the xml code request event, if the handler is not empty,
        /// otherwise the default xml code will be used.
        /// </summary>
        /// <param name="file">kit file for which to grant the compiler</param>
        /// <returns>the resulting compiler</returns>
        private AQCGuiCompiler RequestGuiCompiler(string file) {
            AQCGuiCompiler compiler = guiCompiler;
            if (RequestingQCDefinition != null) {
                RequestingQCDefinitionEventArgs e = new RequestingQCDefinitionEventArgs(file, compiler);
                RequestingQCDefinition(this, e);
                // A handler that sets Compiler to null falls back to the compiler the handler was
                // given.
                if (e.Compiler != null) 
                    compiler = e.Compiler;
            }
            return compiler;
        }
        /// <summary>
        /// Edits the selected panel's definition in the editor. After OK, the list item is
        /// refreshed and the selection handler rebuilds the variable tree from the saved code.
        /// </summary>
        private void mnu_editQCPanel_Click(object sender, EventArgs e) {
            if (this.panelsList.SelectedItem != null && this.panelsList.SelectedItem is QCPanelFileNode) {

                String filePath = ((QCPanelFileNode)this.panelsList.SelectedItem).FilePath;
                GuiCompilerEditorForm editorForm = new GuiCompilerEditorForm(filePath, RequestGuiCompiler(filePath));
                editorForm.Icon = this.FindForm().Icon;
                if (editorForm.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    ((QCPanelFileNode)this.panelsList.SelectedItem).Refresh();
                    panelsList_SelectedIndexChanged(null, null);
                }
                editorForm.Dispose();
            }
        }

        /// <summary>
        /// Initializes the qc tree, if not yet done,
        /// stacks focus to the qc tree elements
        /// </summary>
        public override void SetFocus() {
            // The first focus starts reading the repository; later calls skip it.
            if (!qcTreeInitialized)
                loadQCTree();

            // When panels exist but none is selected, the first panel is selected and the first
            // variable under the first group is picked if nothing is selected yet. With a panel
            // already selected, the plots are rebuilt for the current selection.
            if (this.panelsList.Items.Count > 0 & this.panelsList.SelectedItem == null) {
                this.panelsList.SelectedItem = this.panelsList.Items[0];

                if (this.qcVariablesTree.SelectedNode == null
                    && this.qcVariablesTree.Nodes.Count > 0 && this.qcVariablesTree.Nodes[0].Nodes.Count > 0)
                    this.qcVariablesTree.SelectedNode = this.qcVariablesTree.Nodes[0].Nodes[0];
            } else if (this.panelsList.SelectedItem != null) 
                buildPlots();
            
            // Scrolls the selected run back into view after the plots are rebuilt.
            if (this.runsTree.SelectedNode != null)
                this.runsTree.SelectedNode.EnsureVisible();
        }

        /// <summary>
        /// Removes the panel from the list, then deletes the GUI code and the peptides from the
        /// kit's metadata and saves the kit. The kit file itself stays, so it no longer counts as a
        /// QC panel when panels are loaded again.
        /// </summary>
        private void removeQCPanel() {
            if (this.panelsList.SelectedItem != null && this.panelsList.SelectedItem is QCPanelFileNode) {
                     
                // The busy cursor is reset only after the kit has been saved.
                Cursor = Cursors.AppStarting;
                KitFileManager kfm = new KitFileManager(((QCPanelFileNode)this.panelsList.SelectedItem).FilePath);

                this.panelsList.Items.Remove(this.panelsList.SelectedItem);

                var meta = kfm.getMetaData();

                meta.Remove(KitFileManager.QC_GUIXML_CODE);
                meta.Remove(KitFileManager.QCPEPTIDES);

                kfm.update(null, meta, false, null, null);
                kfm.save();
                Cursor = Cursors.Default;
            }
        }
        private bool checkRemoveQCPanel()
        {
            // The dialog is shown only when removal is allowed, because && skips it otherwise.
            return allowRemoveOfSelectedQCKit()
                &&  RadMessageBox.Show(this, "Do you really want to remove the selected qc panel?", "Removing Panel",
                MessageBoxButtons.YesNo, RadMessageIcon.Info) == System.Windows.Forms.DialogResult.Yes;
        }
        private void addQCPanelLink_Click(object sender, EventArgs e) {
            // The form is modal. The panel list is reloaded after it closes, whether or not a
            // panel was added.
            AddQcPanelForm addForm = new AddQcPanelForm(repository);
            addForm.ShowDialog();
            addForm.Dispose();
            loadQcPanels();
        }
        private void selectedNodeChanged(object sender, RadTreeViewEventArgs e) {
            // Plots are rebuilt only when the changed node is part of the selection and the
            // current node can show plots, so deselection events and group headers trigger
            // nothing.
            if (qcVariablesTree.SelectedNodes.Contains(e.Node)) {
                if (qcVariablesTree.SelectedNode is QCPlotSupportingNode) {
                    UsageCounter.ReportUsage("[QC] Plot Selected: " + e.Node.Text);
                    buildPlots();
                }
            }
        }

        /// <summary>
        /// Will refresh qc values and plot configurations
        /// </summary>
        private void runsTree_SelectedNodesChanged(object sender, RadTreeViewEventArgs e) {
            // The tree may raise this from a loader thread, so the handler re-enters itself on the
            // UI thread.
            if (base.InvokeRequired) {
                Invoke(new Action<object, RadTreeViewEventArgs>(runsTree_SelectedNodesChanged), sender, e);
                return;
            }
            plotMasterPanel.Visible = true;
            if (lastPlots != null && lastPlots.Count > 0)
                initializeQcPlotBuilder(lastPlots);
            else buildPlots();
            // lastPlots is copied and emptied before buildGUI, so buildGUI's disposal loop finds
            // nothing to dispose. Reselecting a node inside buildGUI may call buildPlots, which
            // fills lastPlots with new plots.
            List<AQCPlot> shownPlots = new List<AQCPlot>(lastPlots);
            lastPlots.Clear();
            buildGUI(guiCompiler);
            // When the tree's reselection built new plots, the replaced ones are disposed;
            // otherwise the restarted plots stay shown.
            if (lastPlots.Count == 0)
                lastPlots.AddRange(shownPlots);
            else
                foreach (AQCPlot plot in shownPlots.Except(lastPlots).Except(guiCompiler.GuiDescription.Values.SelectMany(keys => keys.Values).SelectMany(plots => plots)))
                    plot.Dispose();
        }

        /// <summary>
        /// Resets the peptide cache, restricts the history to the selected panel, and compiles the
        /// panel's GUI code into the variable tree. Plots that buildGUI disposed are dropped from
        /// lastPlots afterwards.
        /// </summary>
        private void panelsList_SelectedIndexChanged(object sender, EventArgs e) {
            lastPanelSelection = null;

            if (this.panelsList.SelectedItem != null && this.panelsList.SelectedItem is QCPanelFileNode) {
                setQCPanelHistoryFilter(((QCPanelFileNode)this.panelsList.SelectedItem).FilePath);
                GuiCompiler compiler = new GuiCompiler(((QCPanelFileNode)(this.panelsList.SelectedItem)).XMLGuiBuilderCode);

                buildGUI(compiler);
                lastPlots.Clear();
            }
        }

        /// <summary>
        /// Sets the qc panel used to filter the qc history
        /// </summary>
        private void setQCPanelHistoryFilter(string selectedPanel) {
            selectedPanelFilter.SelectedPanel = selectedPanel;
        }
        private void setQCPanelHistoryFilterRecursive(string selectedPanel, RadTreeNode node) {
            if (node is QCFileSystemNodes.InstrumentNode) {
                ((QCFileSystemNodes.InstrumentNode)node).SelectedPanel = selectedPanel;
            } else foreach (RadTreeNode cnode in node.Nodes) {
                    setQCPanelHistoryFilterRecursive(selectedPanel, cnode);
                }
        }

        private void buildPlots() {
            // Uses only runs that have both dates, in date order. These are the same files that
            // initializeQcPlotBuilder later hands to the workers.
            List<string> qcFiles = getSelectedHistoryFiles(getPlottingSelection(getSelectedHistoryNodes(), QCManager.PlotHistoryLength));
            lastPlots.Clear();

            List<AQCPlot> plots = new List<AQCPlot>();
            if (qcFiles.Count > 0) {
                AQCPlot vsPlot = null;
                bool multiplot = false;
                // Exactly two selected variables that both support multi-plotting are shown
                // against each other as one dot plot. Once any node fails the check, the remaining
                // nodes are not collected, and the count test below turns the multi-plot off.
                if (qcVariablesTree.SelectedNodes.Count == 2) {
                    multiplot = true;
                    List<Enum> multiplotSelection = new List<Enum>();
                    foreach (RadTreeNode node in qcVariablesTree.SelectedNodes) {
                        if (node is QCPlotSupportingNode && multiplot && ((QCPlotSupportingNode)node).SupportsMultiPlot) {
                            multiplotSelection.Add(((QCPlotSupportingNode)node).MultiPlotValue);
                        } else multiplot = false;
                    }
                    multiplot = multiplotSelection.Count == 2;
                    if (multiplot) {
                        vsPlot = new QCDotPlot(multiplotSelection[0], multiplotSelection[1]);
                        plots.Add(vsPlot);
                    }
                }
                // Otherwise the plots of the current variable are shown. This also applies when
                // two variables were selected but cannot be combined.
                if (qcVariablesTree.SelectedNode is QCPlotSupportingNode && !multiplot) {
                    if (((QCPlotSupportingNode)qcVariablesTree.SelectedNode).getSupportedPlots().Count > 0) {
                        foreach (AQCPlot plot in ((QCPlotSupportingNode)qcVariablesTree.SelectedNode).getSupportedPlots())
                            plots.Add(plot);
                    }
                }
                plotMasterPanel.Visible = true;
                // The panels are in place before the workers start, so each plot can show its
                // progress.
                plotMasterPanel.setSplitPanels(plots.ToList<SplitPanel>());
                lastPlots.AddRange(plots);
                initializeQcPlotBuilder(plots);
            } else plotMasterPanel.Visible = false;
        }

        private void loadQcPanels() {
            // Panels are read off the UI thread; a failure is only written to the console and
            // leaves the list as it was.
            Task.Factory.StartNew(threadLoadQCPanels, TaskCreationOptions.LongRunning);
        }
        private void threadLoadQCPanels() {
            try {
                List<QCManager.QCPanelFile> qcPanels = QCManager.getInstance().getAllQCPanels();
                setQCPanels(qcPanels);
            } catch (Exception ex) {
                Console.WriteLine(ex.ToString());
            }
        }


        private void setQCPanels(List<QCManager.QCPanelFile> qcPanels) {
            // Called from the loading task, so the list is updated on the UI thread.
            if (base.InvokeRequired) {
                Invoke(new Action<List<QCManager.QCPanelFile>>(setQCPanels), qcPanels);
                return;
            }

            // The list is updated as one batch, so it is redrawn once after all panels are added.
            panelsList.BeginUpdate();

            panelsList.Items.Clear();
            foreach (var qcPanel in qcPanels)
                panelsList.Items.Add(new QCPanelFileNode(qcPanel));

            panelsList.EndUpdate();
        }

        /// <summary>
        /// Returns all selected runs in the qc history. Not ordered.
        /// </summary>
        private List<QCFileSystemNodes.HistoryEntryNode> getSelectedHistoryNodes() {
            List<QCFileSystemNodes.HistoryEntryNode> runNodes = new List<QCFileSystemNodes.HistoryEntryNode>();
            foreach (RadTreeNode selected in runsTree.SelectedNodes) {
                getSelectedHistoryRecursive(selected, runNodes);
            }
            return runNodes;
        }
        /// <summary>
        /// Keeps the order of the given nodes; the result holds one file path per node.
        /// </summary>
        private List<string> getSelectedHistoryFiles(List<QCFileSystemNodes.HistoryEntryNode> selection) {
            List<QCFileSystemNodes.HistoryEntryNode> runNodes = selection;
            List<string> files = new List<string>();

            foreach (QCFileSystemNodes.HistoryEntryNode node in runNodes)
                files.Add(node.File);
            return files;
        }
        /// <summary>
        /// Orders the history by acquisition date and analysis date.
        /// Runs without both dates are left out.
        /// </summary>
        private List<QCFileSystemNodes.HistoryEntryNode> getPlottingSelection(List<QCFileSystemNodes.HistoryEntryNode> fullHistory, int latestN) {
            SortedList<DateTime, SortedList<DateTime, int>> sortedHistory = new SortedList<DateTime, SortedList<DateTime, int>>();
            int n = 0;
            for (int i = 0; i < fullHistory.Count; i++) {
                QCFileSystemNodes.HistoryEntryNode node = fullHistory[i];
                if (node.AnalysisDate != null && node.AquisitionDate != null) {
                    DateTime aDate = node.AquisitionDate.Value, rDate = node.AnalysisDate.Value;
                    if (!sortedHistory.ContainsKey(aDate))
                        sortedHistory[aDate] = new SortedList<DateTime, int>();
                    sortedHistory[aDate][rDate] = n;
                }
                // The counter advances for skipped runs too, so each stored value is the node's
                // position in fullHistory.
                n++;
            }
            List<int> indixesToUse = new List<int>();
            foreach (SortedList<DateTime, int> perDay in sortedHistory.Values)
                foreach (int index in perDay.Values)
                    indixesToUse.Add(index);
            int[] indicesArray = indixesToUse.ToArray();
            List<QCFileSystemNodes.HistoryEntryNode> selection = new List<QCFileSystemNodes.HistoryEntryNode>();

            for (int i = 0; i < indicesArray.Length; i++)
                selection.Add(fullHistory[indicesArray[i]]);
            return selection;
        }

        /// <summary>
        /// Non-run nodes are walked down to their leaves. A run counts only if it is an enabled QC
        /// node, is visible after filtering, and has an acquisition date.
        /// </summary>
        private void getSelectedHistoryRecursive(RadTreeNode parent, List<QCFileSystemNodes.HistoryEntryNode> allQCRunNodes) {
            if (parent is QCFileSystemNodes.HistoryEntryNode) {
                if (((QCFileSystemNodes.HistoryEntryNode)parent).isEnabledQCNode()
                    && parent.Visible) {
                    if (((QCFileSystemNodes.HistoryEntryNode)parent).AquisitionDate != null) {
                        allQCRunNodes.Add((QCFileSystemNodes.HistoryEntryNode)parent);
                    }
                }
            } else
                foreach (RadTreeNode node in parent.Nodes) {
                    getSelectedHistoryRecursive(node, allQCRunNodes);
                }
        }
        /// <summary>
        /// Requests cancellation of every plot worker that is still listed. A worker stops at its
        /// next check; completion handlers remove the workers from the list.
        /// </summary>
        private void manageThreads() {
            if (plotBuildThreadList != null && plotBuildThreadList.Count > 0) {
                foreach (var backgroundWorker in plotBuildThreadList) {
                    backgroundWorker.CancelAsync();
                }
            }
        }


        /// <summary>
        /// Will configure report threads for selected files and plots
        /// </summary>
        private void initializeQcReporter(Dictionary<string, AQCPlot> plots, ITextWriteStrategy writer, AFormatStrategy format) {
            string[] selectedFiles = getSelectedHistoryFiles(getSelectedHistoryNodes()).ToArray();
            var peptideSelection = getSelectedQCpeptides();


            // One worker writes the whole report. The plots are passed in dictionary order, which
            // fixes the column order of the custom fields.
            var qcBuilderWorker = new QCBackgroundWorker(plots.Values.ToArray(), selectedFiles, peptideSelection, writer, format);
            qcBuilderWorker.WorkerReportsProgress = true;
            qcBuilderWorker.WorkerSupportsCancellation = true;
            qcBuilderWorker.DoWork -= reportBuilder_DoWork;
            qcBuilderWorker.DoWork += reportBuilder_DoWork;
            qcBuilderWorker.RunWorkerCompleted -= reportBuilder_RunWorkerCompleted;
            qcBuilderWorker.RunWorkerCompleted += reportBuilder_RunWorkerCompleted;
            qcBuilderWorker.ProgressChanged -= reportBuilder_ProgressChanged;
            qcBuilderWorker.ProgressChanged += reportBuilder_ProgressChanged;
            plotReportThreadList.Add(qcBuilderWorker);
            qcBuilderWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Will create a plot build worker and start build process
        /// </summary>
        private void initializeQcPlotBuilder(List<AQCPlot> plots) {
            string[] selectedFiles = getSelectedHistoryFiles(
                getPlottingSelection(getSelectedHistoryNodes(), QCManager.PlotHistoryLength)).ToArray();

            // With no runs that have both dates, nothing is started and the plot area is hidden.
            if (selectedFiles != null && selectedFiles.Length > 0) {
                manageThreads();
                var peptideSelection = getSelectedQCpeptides();

                foreach (AQCPlot p in plots) {
                    p.reset();
                    var qcBuilderWorker = new QCBackgroundWorker(p, selectedFiles, peptideSelection);
                    qcBuilderWorker.WorkerReportsProgress = true;
                    qcBuilderWorker.WorkerSupportsCancellation = true;
                    qcBuilderWorker.DoWork -= new DoWorkEventHandler(qcBuilder_DoWork);
                    qcBuilderWorker.DoWork += new DoWorkEventHandler(qcBuilder_DoWork);
                    qcBuilderWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(qcBuilder_RunWorkerCompleted);
                    qcBuilderWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(qcBuilder_RunWorkerCompleted);
                    qcBuilderWorker.ProgressChanged -= new ProgressChangedEventHandler(qcBuilder_ProgressChanged);
                    qcBuilderWorker.ProgressChanged += new ProgressChangedEventHandler(qcBuilder_ProgressChanged);

                    plotBuildThreadList.Add(qcBuilderWorker);
                    qcBuilderWorker.RunWorkerAsync(p);
                    // Progress starts at zero and is shown until qcBuilder_RunWorkerCompleted
                    // hides it.
                    p.SetProgress(0);
                    p.ShowProgress(true);
                }
            } else plotMasterPanel.Visible = false;
        }


        private void reportBuilder_ProgressChanged(object sender, ProgressChangedEventArgs e) {

            // Progress reports are raised on the thread that started the worker, which here is the
            // UI thread.
            exportProgressBar.Value1 = e.ProgressPercentage;
        }
        /// <summary>
        /// Hides the export progress after the report has been written
        /// </summary>
        private void reportBuilder_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (base.InvokeRequired) {
                Invoke(new Action<object, RunWorkerCompletedEventArgs>(reportBuilder_RunWorkerCompleted), sender, e);
                return;
            }
            QCBackgroundWorker worker = sender as QCBackgroundWorker;

            // The progress bar is filled and then hidden and reset. A worker error is reported in
            // a dialog after the bar is hidden.
            if (!e.Cancelled) {
                exportProgressBar.Value1 = 100;
                exportProgressBar.Visible = false;
                exportProgressBar.Value1 = 0;
                if (e.Error != null)
                    RadMessageBox.Show(this, "The QC report could not be written:\n" + e.Error.Message, "Export QC Report", MessageBoxButtons.OK, RadMessageIcon.Error);
            }
            
            plotReportThreadList.Remove(worker);
        }

        /// <summary>
        /// Writes a header row and then one row per run and assay entry. Runs are filtered by the
        /// panel peptides when a panel is selected. The columns are run name, the two dates, the
        /// peptide id, one column per exportable plot variable, and one per distinct custom field.
        /// </summary>
        private void reportBuilder_DoWork(object sender, DoWorkEventArgs e) {
            QCBackgroundWorker worker = sender as QCBackgroundWorker;

            RunData[] orderedRuns = QCReaderNS.RunData.orderRuns(worker.SelectedRuns);
            var peptideSelection = worker.selectedPeptides;

            QCReader qcReader = new QCReader("");
            var writer = worker.writer;

            //gather all selected variables, to export actual values as well
            HashSet<Enum> variables = new HashSet<Enum>();
            // Only plots that allow exporting simple values add their variables; a variable shared
            // by several plots gives one column.
            foreach (AQCPlot plot in worker.plots) {
                if (plot.allowExportingSimpleEnums()) {
                    foreach (Enum variable in plot.getVariables())
                        variables.Add(variable);
                }
            }


            //generate header
            string separator = worker.format.getSeparator();
            string header = "Run" + separator + "Analysis Date" + separator + "Acquisition Date" + separator + "Peptide Id";


            // Header and rows both enumerate the unchanged set, so each value lands under its own
            // column.
            foreach (Enum var in variables.ToList())
                header = header + separator + EnumPropertyDisplayName.GetDisplayName(var);


            // Custom field names are added to the header only once, so a name used by two
            // plots gets a single column and a single value per row.
            HashSet<string> usedCustomReportFieldNames = new HashSet<string>();
            foreach (AQCPlot plot in worker.plots) {
                List<string> customFields = plot.getCustomReportFields();
                if (customFields != null) {
                    foreach (string field in customFields) {
                        if (usedCustomReportFieldNames.Add(field))
                            header = header + separator + field;
                    }
                }
            }

            //write actual report content
            writer.writeHeader(header);
            for (int f = 0; f < orderedRuns.Length; f++) {
                var file = orderedRuns[f];
                List<QCAssay> assays = new List<QCAssay>();
                // With a panel selected, the reader is given the panel's peptide ids; without one
                // it is given null.
                if (peptideSelection != null)
                    assays = qcReader.getQcAssayEntriesWithMissingValues(file.File, new HashSet<string>(peptideSelection.Keys));
                else assays = qcReader.getQcAssayEntriesWithMissingValues(file.File, null);
                // A run without assay entries gets one row of its run values.
                if (assays.Count == 0)
                    assays.Add(new QCAssay(""));

                Dictionary<string, string> customValues = new Dictionary<string, string>();

                // Custom values are collected only when a panel is selected; otherwise every
                // custom column gets the NaN text. If two plots return the same field, the later
                // plot's value wins.
                if (peptideSelection != null) {
                    foreach (AQCPlot plot in worker.plots) {
                        Dictionary<string, string> values = plot.generateCustomReport(file, peptideSelection);
                        if (values != null && values.Count > 0) {
                            foreach (var post in values)
                                customValues[post.Key] = post.Value;
                        }
                    }
                }



                // Declared outside the loop so TryGetValue can fill it. Without a selection it
                // stays null and the entry's own id is written. Entries whose id is not in the
                // selection are skipped.
                QcKitPeptide peptide = null;
                foreach (QCAssay entry in assays) {
                    if (peptideSelection == null || peptideSelection.TryGetValue(entry.MId, out peptide)) {
                        String row = file.Name + separator + file.AnalysisDate + separator + file.AcquisitionDate + separator 
                            + (peptide == null ? entry.MId : peptide.getExternalId());

                        foreach (Enum eValue in variables.ToList()) {
                            object val = null;
                            float[] values = null;
                            // A value is looked up first on the assay entry, then in the run's
                            // cached simple values. If neither has it, it is read from the QC file
                            // and cached on the run, so later rows of that run reuse it.
                            if (!entry.Values.TryGetValue(eValue, out val) && !file.SimpleValueData.TryGetValue(eValue, out values)) {
                                var vals = qcReader.getSimpleRunValuesByID(new Enum[] { eValue }, file.File, true);
                                foreach (var kvp in vals)
                                    file.SimpleValueData[kvp.Key] = kvp.Value;
                                file.SimpleValueData.TryGetValue(eValue, out values);
                            }

                            // An array from the entry takes the place of any cached run value.
                            if (val is float[])
                                values = ((float[])val);
                            
                            // Defaults to NaN, so a missing or empty value still keeps the columns
                            // aligned. An array is reduced to its average: for example, 1, 2 and 3
                            // give 2.
                            string strVal = double.NaN.ToString();
                            if (values != null) {
                                if (values.Length > 0)
                                    strVal = PelbeRex.Stats.Stats.average(values, true).ToString();
                            } else if (val != null)
                                strVal = val.ToString();
                            row = row + separator + strVal;

                        }
                        foreach (string reportMember in usedCustomReportFieldNames.ToList()) {
                            string rowVal;
                            if (!customValues.TryGetValue(reportMember, out rowVal))
                                rowVal = double.NaN.ToString();
                            row = row + separator + rowVal;
                        }
                        writer.writeRow(row);
                    }

                    // Sent after every assay entry, but the value depends only on the run index:
                    // with three runs the reports are 33, 66 and 100.
                    int percent = (int)(((float)(f + 1) / ((float)orderedRuns.Length)) * 100);
                    worker.ReportProgress(percent);
                }
                
            }
            // Reached only after every run has been written.
            writer.close();
        }

        /// <summary>
        /// Updates plot progress
        /// </summary>
        private void qcBuilder_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // Each plot worker reports to its own plot.
            QCBackgroundWorker worker = sender as QCBackgroundWorker;

            worker.plot.SetProgress(e.ProgressPercentage);
        }
        /// <summary>
        /// Build process of a plot
        /// </summary>
        private void qcBuilder_DoWork(object sender, DoWorkEventArgs e) {

            QCBackgroundWorker worker = sender as QCBackgroundWorker;

            AQCPlot plot = (AQCPlot)e.Argument;
           
            RunData[] orderedRuns = QCReaderNS.RunData.orderRuns(worker.SelectedRuns);
            worker.SelectedRuns = orderedRuns.Select(rd => rd.File).ToArray();
            var peptideSelection = worker.selectedPeptides;

            // A cancelled worker can still be running when a new worker for the same plot starts,
            // because initializeQcPlotBuilder does not wait for it. The lock keeps their calls
            // from interleaving, and cancellation is checked again inside it.
            lock (plot) {
                if (!worker.CancellationPending)
                    plot.initializePlot(orderedRuns, peptideSelection);
            }
            // The two extra steps stand for normalizing and building. With 3 runs the reports are
            // 20, 40 and 60, processing reports 60, and completion sets 80 before building and 100
            // after.
            int maxWorkerCount = orderedRuns.Length + 2;

            for (int k = 0; k < orderedRuns.Length && !e.Cancel; k++) {
                lock (plot) {
                    if (!worker.CancellationPending)
                        plot.loadData(orderedRuns[k], k, peptideSelection);
                }

                if (worker.CancellationPending) {
                    e.Cancel = true;
                } else {

                    int percentage = (int)((((float)k + 1) / maxWorkerCount) * 100);
                    worker.ReportProgress(percentage, "Reading Qc Files...");
                }
            }

            if (!e.Cancel) {
                // Cancellation is checked again under the lock, because it may have been requested
                // after the last run was read.
                int percentage = (int)((((float)maxWorkerCount - 2) / maxWorkerCount) * 100);
                worker.ReportProgress(percentage, "Processing data...");
                lock (plot) {
                    if (worker.CancellationPending)
                        e.Cancel = true;
                    else plot.normalizePlotData();
                }
            }
            // The plot is returned only when the run was not cancelled, and the completion handler
            // builds only that result.
            if (!e.Cancel)
                e.Result = plot;


        }
        /// <summary>
        /// Builds the finished plot and resets its progress display
        /// </summary>
        private void qcBuilder_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {

            // Plots are built on the UI thread.
            if (base.InvokeRequired) {
                Invoke(new Action<object, RunWorkerCompletedEventArgs>(qcBuilder_RunWorkerCompleted), sender, e);
                return;
            }
            QCBackgroundWorker worker = sender as QCBackgroundWorker;

            // A cancelled worker leaves its plot's progress untouched, because the worker that
            // replaced it has already reset that plot. After an error, the progress is hidden
            // without building.
            if (!e.Cancelled) {
                if (e.Error == null && e.Result is AQCPlot) {
                    string[] resultedFiles =  worker.SelectedRuns;
                    worker.plot.SetProgress((int)((((float)resultedFiles.Length + 2 - 1) / ((float)resultedFiles.Length + 2)) * 100));
                    ((AQCPlot)e.Result).build(resultedFiles, getSelectedQCpeptides());
                }
                worker.plot.SetProgress(100);
                worker.plot.ShowProgress(false);
                worker.plot.SetProgress(0);
                worker.plot.Invalidate(true);
            }

            // Removed in every case, so manageThreads only cancels workers that are still running.
            plotBuildThreadList.Remove(worker);
        }

        private void refreshQcVariablesTree() {
            buildGUI(guiCompiler);
        }

        /// <summary>
        /// Rebuilds the variable tree from the compiler. Only entries whose minimum software
        /// version is met are shown, and the node selected before the rebuild is restored by its
        /// path.
        /// </summary>
        private void buildGUI(AQCGuiCompiler compiler) {
            if (compiler == null)
                return;

            // Group nodes come from a static lookup, so it is reset before the nodes are looked up
            // again.
            QCGroupNode.Reset();

            // Old plots are disposed here, but lastPlots keeps referring to them until the caller
            // clears the list. Plots of the compiler being built are shown again and stay.
            foreach (AQCPlot plot in lastPlots.Except(compiler.GuiDescription.Values.SelectMany(keys => keys.Values).SelectMany(plots => plots)))
                plot.Dispose();

            string previousSelectedPath = qcVariablesTree.SelectedNode != null ? qcVariablesTree.SelectedNode.FullPath : null;
            qcVariablesTree.SelectedNode = null;
            qcVariablesTree.SelectedNodes.Clear();


            qcVariablesTree.BeginUpdate();
            qcVariablesTree.Nodes.Clear();

            // A key may resolve to a group node or to a subgroup node found by category, name and
            // multi-plot key. A group node is reused for every key that names it, so its plots
            // accumulate.
            foreach (KeyValuePair<QCCategory, Dictionary<QcXmlKeyValuePair, List<AQCPlot>>> cagetPlots in compiler.GuiDescription) {
                foreach (KeyValuePair<QcXmlKeyValuePair, List<AQCPlot>> subPlot in cagetPlots.Value) {
                    if (softwareVersion >= subPlot.Key.MinSoftwareVersion) {
                        QCPlotSupportingNode node;
                        if (subPlot.Key is QcHeaderGroupKey) {
                            node = QCGroupNode.findNode(((QcHeaderGroupKey)subPlot.Key).QCCategory);
                        } else {
                            node = QCSubGroupNode.findNode(cagetPlots.Key, subPlot.Key.Name, subPlot.Key.MultiPlotKey);
                        }
                        
                        if (node != null) {
                            node.ToolTipText = subPlot.Key.ToolTip;
                            node.AddSupportedPlot(subPlot.Value);

                            //enable nodes only when the selected files will support it
                            List<string> fileOptions = getSelectedHistoryFiles(getSelectedHistoryNodes());
                            ProteomicsTools.Data.MethodType supported = subPlot.Key.methodsSupported;

                            // A subgroup stays enabled when no run is selected or its method
                            // support is unknown. Otherwise at least one selected run's method
                            // must share a flag with the supported methods: for example, support
                            // for two methods enables the node if any run uses either of them.
                            if (node is QCSubGroupNode) {
                                (node as QCSubGroupNode).Enabled = fileOptions.Count == 0 || supported == ProteomicsTools.Data.MethodType.UNKNOWN ? true
                                    : getSelectedHistoryNodes().Exists(x => ((supported & x.Method) != 0));
                            }

                            // Nodes already in a tree are not added again. A subgroup enters the
                            // tree through its parent group.
                            if (node.TreeView == null) {
                                if (node is QCGroupNode) {
                                    qcVariablesTree.Nodes.Add(node);
                                } else if (node is QCSubGroupNode) {
                                    var groupNode = (node as QCSubGroupNode).QCGroupNode;
                                    if (groupNode != null) {
                                        qcVariablesTree.Nodes.Add(groupNode);
                                    }
                                }
                            }
                        }
                    }
                }
            }
      

            qcVariablesTree.EndUpdate();
            // Sorting happens after EndUpdate, so the nodes added above are sorted in one pass.
            qcVariablesTree.Nodes.SortTree(new QCNodeComparer(), true);
            qcVariablesTree.ExpandAll();

            // A group whose children are all disabled is collapsed and disabled, so none of its
            // variables can be picked.
            foreach (QCGroupNode catg in qcVariablesTree.Nodes.Where(x => x is QCGroupNode))
                if (catg.Nodes.All(y => !y.Enabled)) {
                    catg.Expanded = false;
                    catg.Enabled = false;
                }

            //selecting element as it was set before, otherwise auto selection
            if (previousSelectedPath != null)
                qcVariablesTree.SelectedNode = qcVariablesTree.GetNodeByPath(previousSelectedPath);


            // Falls back to the first variable of the first group when the previous path no longer
            // exists.
            if (qcVariablesTree.SelectedNode == null
                && qcVariablesTree.Nodes.Count > 0 && qcVariablesTree.Nodes[0].Nodes.Count > 0)
                qcVariablesTree.SelectedNode = qcVariablesTree.Nodes[0].Nodes[0];
        }



        /// <summary>
        /// Will merge selected qc panel peptides
        /// </summary>
        private Dictionary<string, QcKitPeptide> getSelectedQCpeptides() {
            if (this.panelsList.SelectedItem != null) {
                if (lastPanelSelection == null) {
                    lastPanelSelection = new Dictionary<string, QcKitPeptide>();
                    foreach (ListViewDataItem node in this.panelsList.SelectedItems)
                        if (node is QCPanelFileNode) {
                            foreach (var kvp in ((QCPanelFileNode)node).Peptides)
                                lastPanelSelection[kvp.Key] = kvp.Value;
                        }
                }
                return lastPanelSelection;
            }
            return null;
        }

        /// <summary>
        /// While loading, the panel list is disabled and the run tree is replaced by the loading
        /// label.
        /// </summary>
        private void setLoadingGif(bool setLoading) {
            if (this.InvokeRequired) {
                this.Invoke(new Action<bool>(setLoadingGif), setLoading);
                return;
            }

            this.panelsList.Enabled = !setLoading;
            this.runsTree.Visible = !setLoading;

            treeLoadingLabel.Visible = setLoading;
        }
        /// <summary>
        /// Runs on the task started by loadQCTree. It creates the instruments folder when missing,
        /// monitors each existing instrument folder, and starts the tree's file loader;
        /// RunsTree_LoadingComplete hides the loading label afterwards. If the repository does not
        /// exist, nothing is loaded and the label is never shown.
        /// </summary>
        private void readRepository() {
            //add instruments
            if (!String.IsNullOrEmpty(repository) && Directory.Exists(repository)) {
                setLoadingGif(true);
                string instrumentDir = repository + "/instruments";
                if (!Directory.Exists(instrumentDir))
                    Directory.CreateDirectory(instrumentDir);

                string[] instrumentDirs = Directory.GetDirectories(instrumentDir);
                // With no instrument folders yet, the empty panel explains that runs must be
                // analysed first.
                showEmptyPanel(instrumentDirs.Length == 0);

                for (int i = 0; i < instrumentDirs.Length; i++) {
                    runsTree.addPathToMonitor(instrumentDirs[i], false);
                }
                runsTree.StartFileLoader();

                // The handler is removed before it is added, so folders created later are
                // monitored once, however often the repository is read.
                QCManager.getInstance().InstrumentFolderCreated -= QCPanel_InstrumentFolderCreated; ;
                QCManager.getInstance().InstrumentFolderCreated += QCPanel_InstrumentFolderCreated;
            }

        }

        private void showEmptyPanel(bool show) {
            if (this.InvokeRequired) {
                this.Invoke(new Action<bool>(showEmptyPanel), show);
                return;
            }
            this.emptyPanel.Visible = show;
            // Brought to the front so that, when shown, it covers the main content.
            this.emptyPanel.BringToFront();
        }
        private void RunsTree_LoadingComplete(object sender, EventArgs e) {
            setLoadingGif(false);
        }
        private void QCPanel_InstrumentFolderCreated(object sender, InstrumentFolderCreatedArgs e) {
            // The event may come from another thread; addPathToMonitor switches to the UI thread
            // itself.
            addPathToMonitor(e.Path);
        }

        private void addPathToMonitor(string path) {
            if (this.InvokeRequired) {
                this.Invoke(new Action<string>(addPathToMonitor), path);
                return;
            }
            runsTree.addPathToMonitor(path, false);
            // A new instrument folder means history can appear, so the empty panel is hidden.
            showEmptyPanel(false);
        }


        /// <summary>
        /// Reports the same version value that the menu items and the default version field use.
        /// </summary>
        public override SoftwareVersionType MinimumVersion {
            get { return unchecked((SoftwareVersionType)(-1)); }
        }

        #region Designer
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.runsGroupBox = new GuiTemplates.GroupBoxTemplate("History", true);
            this.panelsGroupBox = new GuiTemplates.GroupBoxTemplate("QC Panels", true);
            this.qcVariablesTree = new Telerik.WinControls.UI.RadTreeView();
            this.qcMainSplitContainer = new GuiTemplates.SplitContainerTemplate(Orientation.Vertical);
            this.qcInnerSplitContainer = new GuiTemplates.SplitContainerTemplate(Orientation.Vertical);
            this.runListSplitContainer = new GuiTemplates.SplitContainerTemplate(Orientation.Horizontal);
            this.qcListSplitPanel = new GuiTemplates.SplitPanelTemplate();
            this.plotSplitPanel = new GuiTemplates.SplitPanelTemplate();
            this.panelListSplitPanel = new GuiTemplates.SplitPanelTemplate();
            this.panelsList = new GuiTemplates.RadListViewTemplate();
            this.plotSelectionPanel = new Telerik.WinControls.UI.RadPanel();
            this.panelListButtonPanel = new GuiTemplates.BorderlessPanel();
            this.runListSplitPanel = new GuiTemplates.SplitPanelTemplate();
            this.addQCPanelLink = new GuiTemplates.LinkLabelTemplate("Add...");
            ((System.ComponentModel.ISupportInitialize)(this.qcMainSplitContainer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.qcInnerSplitContainer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.runListSplitContainer)).BeginInit();
            this.SuspendLayout();
            // 
            // qcMainSplitPanel
            // 
            this.qcMainSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.qcMainSplitContainer.Location = new System.Drawing.Point(0, 0);
            this.qcMainSplitContainer.Name = "qcMainSplitPanel";
            // 
            // 
            // 
            this.qcMainSplitContainer.RootElement.MinSize = new System.Drawing.Size(25, 25);
            this.qcMainSplitContainer.Size = new System.Drawing.Size(950, 621);
            this.qcMainSplitContainer.SplitterWidth = 3;
            this.qcMainSplitContainer.TabIndex = 0;
            this.qcMainSplitContainer.TabStop = false;
            // 
            // qcInnerSplitPanel
            // 
            this.qcInnerSplitContainer.SplitPanels.Add(this.runListSplitContainer);
            this.qcInnerSplitContainer.SplitPanels.Add(this.qcListSplitPanel);
            // 
            // plotBoxSplitPanel
            // 
            this.qcMainSplitContainer.SplitPanels.Add(this.qcInnerSplitContainer);
            this.qcMainSplitContainer.SplitPanels.Add(this.plotSplitPanel);
            // 
            // runListSplitPanel1
            // 
            this.runListSplitContainer.SplitPanels.Add(this.runListSplitPanel);
            this.runListSplitContainer.SplitPanels.Add(this.panelListSplitPanel);

            this.panelListSplitPanel.SizeInfo.SizeMode = Telerik.WinControls.UI.Docking.SplitPanelSizeMode.Relative;
            this.panelListSplitPanel.SizeInfo.RelativeRatio = new System.Drawing.SizeF(0.4f, 0.3f);

            this.runsTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.runsTree.TreeViewElement.BorderWidth = 0;
            this.runsGroupBox.Controls.Add(this.runsTree);

            this.runsTree.MultiSelect = true;
            //
            // runHistorySplitPanel
            //

            this.runListSplitContainer.SizeInfo.SizeMode = Telerik.WinControls.UI.Docking.SplitPanelSizeMode.Relative;
            this.runListSplitContainer.SizeInfo.RelativeRatio = new System.Drawing.SizeF(0.5f, 0.4f);
            //
            // qcVariablesSplitPanel
            //


            this.qcInnerSplitContainer.SizeInfo.SizeMode = Telerik.WinControls.UI.Docking.SplitPanelSizeMode.Relative;
            this.qcInnerSplitContainer.SizeInfo.RelativeRatio = new System.Drawing.SizeF(0.4f, 0.4f);

            //
            // plotBoxSplitPanel
            //
            this.qcMainSplitContainer.SizeInfo.SizeMode = Telerik.WinControls.UI.Docking.SplitPanelSizeMode.Relative;
            this.qcMainSplitContainer.SizeInfo.RelativeRatio = new System.Drawing.SizeF(0.3f, 0.7f);
            //
            // QCPanel
            //
            this.PanelElement.BackColor = TemplateColors.SELECTIONCOLOR;
            this.Padding = new System.Windows.Forms.Padding(6, 24, 6, 6);
            this.PanelElement.PanelBorder.Width = 0;

            this.runListSplitContainer.SplitPanelElement.Border.ForeColor = TemplateColors.BORDER_DARK;
            this.qcListSplitPanel.SplitPanelElement.Border.ForeColor = TemplateColors.BORDER_DARK;
            this.plotSplitPanel.SplitPanelElement.Border.ForeColor = TemplateColors.BORDER_DARK;

            NoInternalBordersPanel noMarginPanel = new GuiTemplates.NoInternalBordersPanel();

            noMarginPanel.Controls.Add(this.qcMainSplitContainer);

            mainContentPanel.Padding = new Padding(1);
            mainContentPanel.PanelElement.PanelBorder.ForeColor = TemplateColors.BORDER_DARK;
            mainContentPanel.Dock = DockStyle.Fill;
            mainContentPanel.Controls.Add(noMarginPanel);
            mainContentPanel.BackColor = Color.White;

            this.runsGroupBox.Dock = DockStyle.Fill;
            this.panelsGroupBox.Dock = DockStyle.Fill;

            this.panelsList.Dock = DockStyle.Fill;
            this.panelsList.ListViewElement.BorderWidth = 0;

            this.panelListButtonPanel.Dock = DockStyle.Bottom;
            this.panelListButtonPanel.Height = 25;
            this.panelsGroupBox.Controls.Add(this.panelsList);


            this.panelsGroupBox.Controls.Add(this.panelListButtonPanel);
            this.panelListSplitPanel.Controls.Add(this.panelsGroupBox);

            //qc Run Data Holding Panel

            this.runListSplitPanel.Controls.Add(this.runsGroupBox);

            this.qcVariablesTree.TreeViewElement.BorderWidth = 0;
            this.qcVariablesTree.BackColor = Color.White;

            this.qcVariablesTree.Dock = DockStyle.Fill;
            // 
            // qcListSplitPanel
            //
            this.qcListSplitPanel.Padding = new Padding(1);
            this.qcListSplitPanel.Controls.Add(this.qcVariablesTree);
            this.qcListSplitPanel.Controls.Add(this.exportPanel);




            this.exportPanel.Controls.Add(this.exportQcReportLink);
            this.exportPanel.Dock = DockStyle.Bottom;
            this.exportPanel.Height = 60;
            this.exportPanel.PanelElement.PanelBorder.BoxStyle = Telerik.WinControls.BorderBoxStyle.FourBorders;
            this.exportPanel.PanelElement.PanelBorder.LeftWidth = 0;
            this.exportPanel.PanelElement.PanelBorder.RightWidth = 0;
            this.exportPanel.PanelElement.PanelBorder.BottomWidth = 0;

            this.exportQcReportLink.Location = new Point(10, 5);


            this.exportProgressBar.Location = new System.Drawing.Point(10, 30);
            this.exportProgressBar.Size = new System.Drawing.Size(220, 10);
            this.exportPanel.Controls.Add(this.exportProgressBar);
            this.exportProgressBar.Visible = false;


            this.addQCPanelLink.Location = new Point(10, 5);
            this.addQCPanelLink.Visible = false;
            this.panelListButtonPanel.Controls.Add(this.addQCPanelLink);

            //
            // QCPanel
            //

            this.Controls.Add(mainContentPanel);
            this.Name = "QCPanel";
            this.Size = new System.Drawing.Size(950, 621);

            ((System.ComponentModel.ISupportInitialize)(this.qcMainSplitContainer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.qcInnerSplitContainer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.runListSplitContainer)).EndInit();
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Stays null in the shown code, so Dispose skips disposing it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private GuiTemplates.GroupBoxTemplate runsGroupBox;
        private GuiTemplates.GroupBoxTemplate panelsGroupBox;
        private Telerik.WinControls.UI.RadTreeView qcVariablesTree;
        /// <summary>
        /// Assigned in the constructor before InitializeComponent uses it, not in
        /// InitializeComponent.
        /// </summary>
        private QCFileSystemNodes.QCFileSystemTree runsTree;
        private GuiTemplates.SplitContainerTemplate qcMainSplitContainer;
        private GuiTemplates.SplitContainerTemplate qcInnerSplitContainer;
        private GuiTemplates.SplitContainerTemplate runListSplitContainer;
        private GuiTemplates.SplitPanelTemplate qcListSplitPanel;
        private GuiTemplates.SplitPanelTemplate runListSplitPanel;
        private GuiTemplates.SplitPanelTemplate plotSplitPanel;
        private GuiTemplates.SplitPanelTemplate panelListSplitPanel;
        private GuiTemplates.BorderlessPanel panelListButtonPanel;
        private Telerik.WinControls.UI.RadListView panelsList;
        private Telerik.WinControls.UI.RadPanel plotSelectionPanel;
        private LinkLabelTemplate addQCPanelLink;
        /// <summary>
        /// Created at the field declaration, so it already exists when InitializeComponent adds the
        /// export link and progress bar to it.
        /// </summary>
        RadPanel exportPanel = new RadPanel();
        RadProgressBar exportProgressBar = new RadProgressBar();


        #endregion

        #endregion

        /// <summary>
        /// Created at the field declaration, because InitializeComponent sets it up and adds it to
        /// the control.
        /// </summary>
        RadPanel mainContentPanel = new RadPanel();
        LinkLabelTemplate exportQcReportLink = new LinkLabelTemplate("Export QC Report...");

        /// <summary>
        /// Matches any text without &lt;, &gt; or &amp;, including empty text and text with line
        /// breaks, which the tag dialog relies on for multi-line tags.
        /// </summary>
        private static readonly Regex userTagRegex = new Regex(@"^[^\<\>\&]*$",
RegexOptions.Compiled);
#pragma warning restore 1591
    }
}
