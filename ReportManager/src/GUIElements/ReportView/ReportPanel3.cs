using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using EnvironmentVariables;
using GuiTemplates;
using Telerik.WinControls;
using Telerik.WinControls.Layouts;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.UI;
using Telerik.WinControls.Enumerations;
using ReportableInterface;
using ReportableInterface.Export;
using ReportManager.Schema;
using ReportManager.Reporting;
using ReportManager.ReportAttributes;
using ReportManager.GUIElements.Export;
using ReportManager.Serialization;
using System.Threading;
using GuiTemplates.GenericTreeFiltering;
using ChartLib.Elements.Histograms;
using VersionedContextMenuControls = GuiTemplates.VersionedContextMenuControls;

namespace ReportManager.GUIElements.ReportView
{
    public partial class ReportPanel3 : RadPanel
    {
        #region Events
        /// <summary>
        /// The preview and export exporters' per-entry progress events are re-raised here through
        /// OnEntryProcessing and OnEntryProcessed. Both always pass this panel as sender, even when
        /// an exporter's own sender reached the forwarding handler.
        /// </summary>
        public event EntryProcessHandler EntryProcessed;
        public event EntryProcessHandler EntryProcessing;
        /// <summary>
        /// BeginInitializeEntry and EndInitializeEntry keep the exporter's own sender. The preview
        /// exporter wires them only for the pivot format, while every export exporter wires them.
        /// </summary>
        public event EntryProcessHandler BeginInitializeEntry;
        public event EntryProcessHandler EndInitializeEntry;
        /// <summary>
        /// Raised by the Export to DB link with the stream object of a fresh DBWriteStrategy. The
        /// panel starts no export at that point; beginDatabaseExport is the public call that runs
        /// one with the writer that link created.
        /// </summary>
        public event DBExportHandler DBExportFormRequested;
        /// <summary>
        /// Raised when a kit-format file export completes, carrying the kit's dat file destination
        /// from the export parameters.
        /// </summary>
        public event KitExportedHandler KitExported;
        /// <summary>
        /// Raised after the user confirms a file name in the save dialog and before the writer for
        /// that file is built.
        /// </summary>
        public event DataExportingEventHandler Exporting;
        /// <summary>
        /// Subscribers may change the suggested export file name through the event args; the save
        /// dialog shows whatever ExportFileName holds after they have run.
        /// </summary>
        public event ExportNameRequestEventHandler ExportNameRequested;
        #endregion

        #region Members
        /// <summary>
        /// Grid that currently shows the preview. It stays null until a preview build completes,
        /// and it is cleared and set to null before each schema load and each rebuild, so any code
        /// reading it must allow for null.
        /// </summary>
        private AbstractReportView reportView;
        /// <summary>
        /// Write strategy used by the export worker: a flat-file or kit writer from the file export
        /// link, or a database writer from the Export to DB link. The completion handler reads its
        /// row count, so it must stay set until the worker finishes.
        /// </summary>
        private IWriteStrategy writer;
        /// <summary>
        /// Schema most recently loaded, or selected through loadSchemaTree. Silent tree rebuilds
        /// reselect it by key, and setUserSchemaOrderWithPivotColumns takes its column order.
        /// </summary>
        private ReportSchema currentSelectedSchema;

        /// <summary>
        /// Only ReportDisplayMode.Normal lets loadReport build a preview, so the mock and blank
        /// modes show trees without data. removeBlankPage switches the mode to Normal.
        /// </summary>
        private ReportDisplayMode mode = ReportDisplayMode.BlankPage;
        /// <summary>
        /// For each format, the column list implied by the default check states of the collected
        /// column nodes. It serves as the Default schema's columns and pads user schemas that lack
        /// a column.
        /// </summary>
        private readonly Dictionary<ReportFormat, List<ReportColumn>> defaultColumnSchemaDictionary = new Dictionary<ReportFormat, List<ReportColumn>>();
        /// <summary>
        /// For each format, the default state of every filter, keyed by reportable id; it is
        /// applied when the Default schema is loaded.
        /// </summary>
        private readonly Dictionary<ReportFormat, Dictionary<string, UserSelectedFilter>> defaultFiltersDictionary = new Dictionary<ReportFormat, Dictionary<string, UserSelectedFilter>>();
        /// <summary>
        /// For each format, the default state of every pipeline process, keyed by reportable id; it
        /// is applied together with the default filters.
        /// </summary>
        private readonly Dictionary<ReportFormat, Dictionary<string, UserSelectedFilter>> defaultProcessesDictionary = new Dictionary<ReportFormat, Dictionary<string, UserSelectedFilter>>();
        /// <summary>
        /// Data source handed to the attribute collector for columns and filters, and to every
        /// preview and export exporter.
        /// </summary>
        private readonly object rootObject;
        private readonly ReportConsumerInfo info;
        /// <summary>
        /// Base of the report and export names. getReportName replaces its spaces with underscores,
        /// and each new grid view receives it on creation.
        /// </summary>
        private string metaReportName;
        /// <summary>
        /// Exporter for a full file or database export, with no row or depth limit; cancelExport
        /// aborts it.
        /// </summary>
        private IExport reportExporter;
        /// <summary>
        /// Exporter that feeds the preview grid, limited to info.RowCount rows and to the depth of
        /// the deepest checked class. The parameterless loadSchema aborts it before a new schema is
        /// applied.
        /// </summary>
        private IExport previewExporter;

        /// <summary>
        /// When false, the next parameterless loadSchema call skips loading and then sets this back
        /// to true, so a false value suppresses exactly one load. Watcher handlers clear it when a
        /// selection should move without reloading the report.
        /// </summary>
        private bool legalReportLoading = true;
        private readonly string protectedSchemaChangeMsg = "This schema cannot be modified!";
        private readonly string schemaDeletionFailedMsg = "This schema could not be deleted!";
        private readonly string blankPanelText = "Please wait while mass spectrometer raw files are loaded for this experiment...";
        private readonly string noDataToDisplayMsg = "No data to display.\nPlease load a data set in the review perspective.";
        /// <summary>
        /// Display name of the Default schema type. A schema with this key is never read from its
        /// own lists: loadSchema rebuilds it from the default dictionaries, and schema export
        /// refuses it.
        /// </summary>
        private readonly string defaultSchemaName = EnumPropertyDisplayName.GetDisplayName(ReportSchemaType.Default);

        /// <summary>
        /// The two group nodes are added to schemaTree in this order: the normal group sits at
        /// index 0 and the pivot group at index 1, which getSelectedSchemaIndex and loadSchemaTree
        /// rely on.
        /// </summary>
        private RadTreeNode normalReportNode = new RadTreeNode("Normal Report");
        private RadTreeNode runPivotReportNode = new RadTreeNode("Run Pivot Report");
        /// <summary>
        /// Placeholder with a waiting label, shown in the data area while the panel is in blank
        /// mode.
        /// </summary>
        private readonly RadPanel blankPanel = new RadPanel();
        private readonly Label blankPanelLabel = new Label();
        /// <summary>
        /// Holds the animated loading image while a preview build runs.
        /// </summary>
        private readonly RadPanel loadPanel = new RadPanel();
        /// <summary>
        /// Shown instead of the grid when no column is checked.
        /// </summary>
        private readonly BorderlessPanel noDataPanel = new BorderlessPanel();

        /// <summary>
        /// Each export link is a single instance; the idle and busy export panels built later
        /// reparent these same controls.
        /// </summary>
        private GuiTemplates.LinkLabelTemplate txtExportLink = new LinkLabelTemplate("Export Report...");
        private GuiTemplates.LinkLabelTemplate dbExportLink = new LinkLabelTemplate("Export to DB...");
        private GuiTemplates.LinkLabelTemplate cancelTxtExportLink = new LinkLabelTemplate("Cancel");
        /// <summary>
        /// The schema option links are shared by the locked layout, the editable layout and the
        /// name box layout, each of which clears and refills the options panel.
        /// </summary>
        private readonly LinkLabelTemplate saveSchemaAsLink = new LinkLabelTemplate("Save As...");
        private readonly LinkLabelTemplate saveSchemaLink = new LinkLabelTemplate("Save");
        private readonly LinkLabelTemplate removeSchemaLink = new LinkLabelTemplate("Remove");
        private readonly LinkLabelTemplate importSchemaLink = new LinkLabelTemplate("Import Schema...");
        private readonly LinkLabelTemplate exportSchemaLink = new LinkLabelTemplate("Export Schema...");
        /// <summary>
        /// One progress bar serves every export. It lives inside statusPanel, which
        /// getActiveExportPanel places in the export area.
        /// </summary>
        private readonly RadProgressBar exportProgressBar = new RadProgressBar();
        private BorderlessPanel statusPanel = new BorderlessPanel();

        /// <summary>
        /// Context menu for schema nodes, created with the application version. Every right click
        /// refills it with either the lock or the unlock item, plus the remove item.
        /// </summary>
        private VersionedContextMenuControls.VersionedContextMenu schemaMenu;
        /// <summary>
        /// The lock and unlock items are created with a SoftwareVersionType argument and the remove
        /// item without one; how that affects TryAdd is decided inside VersionedContextMenu.
        /// </summary>
        private VersionedContextMenuControls.VersionedMenuItem schemaLockMenu = new VersionedContextMenuControls.VersionedMenuItem("Lock schema", EnvironmentVariables.SoftwareVersionType.v1_3);
        private VersionedContextMenuControls.VersionedMenuItem schemaUnLockMenu = new VersionedContextMenuControls.VersionedMenuItem("Unlock schema", EnvironmentVariables.SoftwareVersionType.v1_3);
        private VersionedContextMenuControls.VersionedMenuItem removeSchemaMenu = new VersionedContextMenuControls.VersionedMenuItem("Remove schema...");
        /// <summary>
        /// Group that receives the pipeline's process nodes. loadRowFilterTree appends it after the
        /// filter groups, and the process update and default methods walk its children.
        /// </summary>
        private RadTreeNode processGroupNode = new RadTreeNode("Mixed");
        /// <summary>
        /// Preview workers that have started and not yet completed. The parameterless loadSchema
        /// cancels all of them before applying a new schema, and each one removes itself in
        /// rw_ReportBuilt.
        /// </summary>
        private List<BackgroundWorker> reportWorkerList = new List<BackgroundWorker>();

        /// <summary>
        /// Target of an in-place rename. When the watcher reports the old file's deletion,
        /// tryDeleteSchema selects this schema and then clears it.
        /// </summary>
        private ReportSchema renamedSchema;
        /// <summary>
        /// One shared text box serves every Save As; buildInputBoxPanel resets its text each time.
        /// </summary>
        private RadTextBox newSchemaTextBox = new RadTextBox();
        /// <summary>
        /// True while the schema groups are rebuilt, so that SelectedNodeChanging and
        /// SelectedNodeChanged neither prompt to save nor load a schema for selections caused by
        /// the rebuild.
        /// </summary>
        private bool suspendNodeSelectionEvents;
        /// <summary>
        /// Schema whose file is being deleted from inside the panel. Its presence tells
        /// tryDeleteSchema to select and load a neighbour instead of only refreshing the list.
        /// </summary>
        private ReportSchema toBeDeletedSchema;
        /// <summary>
        /// Name typed in the Save As box, or taken from an imported or renamed schema.
        /// tryLoadNewSchema selects the new schema only when this is set, and the overwrite prompt
        /// quotes it.
        /// </summary>
        private string newSchemaName;
        /// <summary>
        /// Column node trees for each format, built once. loadColumnSelectionTree puts these same
        /// node instances into the tree, so check states and header texts stay with the nodes
        /// across format switches.
        /// </summary>
        private Dictionary<ReportFormat, List<AbstractReportableContainerNode>> columnDictionary = new Dictionary<ReportFormat, List<AbstractReportableContainerNode>>();
        /// <summary>
        /// Filter group trees for each format, built once and shown by loadRowFilterTree as the
        /// same node instances.
        /// </summary>
        private Dictionary<ReportFormat, List<FilterGroupNode>> filtersDictionary = new Dictionary<ReportFormat, List<FilterGroupNode>>();//shared filters and initializers
        /// <summary>
        /// These three flags make the default initializers run only once per panel, so
        /// removeBlankPage can call them again after a mode that already ran them.
        /// </summary>
        private bool columnSelectionTreeLoaded;
        private bool defaultFiltersInitialized;
        private bool defaultProcessesSet;
        /// <summary>
        /// Pipeline whose processes appear under the Mixed group. It may be null:
        /// updateProcessesWithSchema then does nothing, and exports use processes read from the
        /// tree.
        /// </summary>
        private readonly AReportableProcessPipeline advancedFilterPipeline;
        /// <summary>
        /// Icons set by setCustomIcons, keyed like the reportable class icon keys; a matching entry
        /// overrides the key passed to the grid.
        /// </summary>
        private Dictionary<string, Icon> customIcons;
        /// <summary>
        /// Created on the first keystroke in the column search box. It records the tree's expansion
        /// state when a search starts and restores it when the box is emptied.
        /// </summary>
        private TreeExpansionStateManager treeExpansionManager;
        /// <summary>
        /// One leaf chosen when a column check starts to change. Checking a group cascades to many
        /// leaves, and only this leaf's CheckedChanged reloads the columns, so the whole cascade
        /// costs a single reload.
        /// </summary>
        private RadTreeNode lastChangedColumnNode;
        /// <summary>
        /// True while the search filter hides or shows column nodes; NodeCheckedChanging cancels
        /// every check change meanwhile.
        /// </summary>
        private bool columnSearchActive;

        /// <summary>
        /// Set by the filter tree's ValueValidating when an entered value is accepted; Edited
        /// reloads the grid only when it is true.
        /// </summary>
        private bool paramEdited;
        /// <summary>
        /// Grid row index saved before a preview is replaced, and restored on the new grid.
        /// </summary>
        private int reportIndex;
        private bool filtersFailedToApply;

        /// <summary>
        /// Together with legalReportLoading, gates the parameterless loadSchema, which clears this
        /// flag after every call, so each true value admits one load. In the filter tree's checked
        /// handler, a true value means a schema load is pending, and the grid is not reloaded
        /// there.
        /// </summary>
        private bool legalSchemaIndexChange;
        /// <summary>
        /// Set by save, lock, unlock, rename and remove actions started in this panel, so watcher
        /// handlers select the affected schema instead of refreshing silently. deactivateReport
        /// clears it.
        /// </summary>
        private bool activeReport = false;
        /// <summary>
        /// True from the moment loadSchema starts applying a schema until loadReport runs. While it
        /// is true, parameter changes and column check changes do not reload the grid.
        /// </summary>
        private bool loadingSchema = false;
        /// <summary>
        /// Marks unsaved edits. showSaveSchemaPopup asks only when this is set, and
        /// setSchemaChanged keeps the Save link's enabled state equal to it.
        /// </summary>
        private bool schemaChanged = false;
        /// <summary>
        /// Set by loadBlankPage; removeBlankPage acts only while it is true and then clears it.
        /// </summary>
        private bool isPanelBlank;
        /// <summary>
        /// Set when a preview build completes without cancellation. initializeReport starts a build
        /// only while it is false, and reloadReportDataGrid clears it to force one.
        /// </summary>
        private bool isReportInitialized;
        /// <summary>
        /// Parameters of the current file export. It is null for database exports, so their
        /// completion takes the non-kit branch.
        /// </summary>
        private ExportFormatStrategy exportParams;

        private System.ComponentModel.IContainer components;
        private GuiTemplates.SplitContainerTemplate reportPanelContainer;
        private Telerik.WinControls.UI.SplitPanel splitPanel1;
        private Telerik.WinControls.UI.SplitPanel splitPanel2;
        private Telerik.WinControls.UI.SplitPanel splitPanel3;
        private Telerik.WinControls.UI.SplitPanel splitPanel4;
        private Telerik.WinControls.UI.RadPanel schemaPanel;
        private Telerik.WinControls.UI.RadPanel schemaListPanel;
        private Telerik.WinControls.UI.RadPanel schemaOptionsPanel;
        private Telerik.WinControls.UI.RadPanel exportPanel;
        private GuiTemplates.GroupBoxTemplate filterGroupBox;
        private GuiTemplates.GroupBoxTemplate columnGroupBox;
        private Telerik.WinControls.UI.RadPanel columnTreePanel;
        private Telerik.WinControls.UI.RadTreeView columnSelectionTree;
        private Telerik.WinControls.UI.RadPanel columnSearchPanel;
        private Telerik.WinControls.UI.RadTextBox columnSearchTextBox;
        private Telerik.WinControls.UI.RadPanel dataViewPanel;
        private Telerik.WinControls.UI.RadPanel radPanel1;
        private Telerik.WinControls.UI.RadTreeView schemaTree;
        private Telerik.WinControls.UI.RadPanel schemaLabelPanel;
        private Telerik.WinControls.UI.RadLabel schemaLabel;
        private Telerik.WinControls.RootRadElement object_48480838_4e8e_49f5_ba8b_15932d562c26;
        private Telerik.WinControls.RootRadElement object_29a809fa_2722_4a36_8331_aead0d6dd165;
        private Telerik.WinControls.UI.RadLabelRootElement object_df079c2d_693f_4385_a444_9220d7a74290;
        private Telerik.WinControls.UI.RadPanel filtersPanel;
        private CustomFilterTree rowFilterTree;
        #endregion

        /// <summary>
        /// Delegates used with Invoke so that the schema getters can return their value to a worker
        /// or watcher thread.
        /// </summary>
        private delegate ReportSchema schemaDelegate();
        private delegate string schemaNameDelegate();

        /// <summary>
        /// Designer constructor; the public constructor chains to it so the controls exist before
        /// any setup runs.
        /// </summary>
        private ReportPanel3()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the panel for one display mode. Blank mode shows only a waiting text, and the
        /// mock modes fill the trees without a preview. Normal mode also selects the default
        /// schema, which loads it and starts the preview once the window handle exists.
        /// </summary>
        public ReportPanel3(object rootObject, ReportConsumerInfo info, AReportableProcessPipeline pipeline = null, ReportDisplayMode mode = ReportDisplayMode.Normal, string reportName = "MyExperiment")
            : this()
        {
            this.columnSearchPanel.PanelElement.PanelBorder.TopColor = GuiTemplates.TemplateColors.BORDER_LIGHT;
            this.info = info;
            this.rootObject = rootObject;

            // A caller that gives no default schema gets the Default schema's display name written
            // back into its info object, so later code can rely on DefaultSchema being set.
            if(info.DefaultSchema == null)
            {
                // default schema value should never change !! So do not need event for schema name change :(
                info.DefaultSchema = defaultSchemaName;
            }

            metaReportName = reportName;
            this.advancedFilterPipeline = pipeline;
            this.reportPanelContainer.EnableTheming = false;
            this.BackColor = System.Drawing.Color.White;
            // Starts true so that the first schema selection is allowed to load.
            legalSchemaIndexChange = true;
            schemaMenu = new VersionedContextMenuControls.VersionedContextMenu(info.Version);
            this.mode = mode;

            // Watches the schema directory and its subdirectories. FileSystemWatcher raises its
            // events on thread-pool threads, which is why every watcher handler re-enters the UI
            // thread before touching the tree. The directory must exist, or the constructor
            // throws.
            FileSystemWatcher schemaDirWatcher = new FileSystemWatcher(info.SchemaDirPath);
            schemaDirWatcher.IncludeSubdirectories = true;
            schemaDirWatcher.EnableRaisingEvents = true;
            schemaDirWatcher.Created += new FileSystemEventHandler(schemaWatcher_Created);
            schemaDirWatcher.Changed += new FileSystemEventHandler(schemaWatcher_Changed);
            schemaDirWatcher.Deleted += new FileSystemEventHandler(schemaWatcher_Deleted);
            schemaDirWatcher.Renamed += new RenamedEventHandler(schemaWatcher_Renamed);
            // Only this lambda holds the watcher, so the watcher is disposed together with the
            // panel.
            this.Disposed += (s, args) => schemaDirWatcher.Dispose();

            if (mode == ReportDisplayMode.BlankPage)
            {
                this.loadBlankPage();
            }
            else if (mode == ReportDisplayMode.FullMockPage)
            {
                this.initGUI();
                List<ReportFormat> formatList = new List<ReportFormat>() { ReportFormat.Normal, ReportFormat.PivotReport };
                // Default filters must exist before loadRowFilterTree reads them. The schema tree
                // is filled silently before the default columns and processes are built, so no
                // schema load runs against absent defaults.
                this.initializeDefaultFilters(formatList);
                this.loadRowFilterTree(info.DefaultReportFormat);
                this.loadSchemaTreeSilently();

                List<ReportFormat> formatList2 = new List<ReportFormat>() { ReportFormat.Normal, ReportFormat.PivotReport };
                this.initializeDefaultColumns(formatList2);
                List<ReportFormat> formatList3 = new List<ReportFormat>() { ReportFormat.Normal, ReportFormat.PivotReport };
                this.initializeDefaultProcesses(formatList3);
                // The column tree shown here is always the normal one, while the schema selected
                // next follows the default format.
                this.loadColumnSelectionTree(ReportFormat.Normal);
                this.loadSchemaTree(info.DefaultSchema, info.DefaultReportFormat);

                this.txtExportLink.Visible = false;
            }
            else if (mode == ReportDisplayMode.FilterMockPage)
            {
                this.initGUI();
                List<ReportFormat> formatList = new List<ReportFormat>() { ReportFormat.Normal, ReportFormat.PivotReport };
                this.initializeDefaultFilters(formatList);
                this.loadRowFilterTree(info.DefaultReportFormat);
                this.reportPanelContainer.SplitPanels.Remove(splitPanel1);
                this.reportPanelContainer.SplitPanels.Remove(splitPanel2);
                this.reportPanelContainer.SplitPanels.Remove(splitPanel4);
                splitPanel3.Controls.Remove(filterGroupBox);
                splitPanel3.Controls.Add(filtersPanel);
                this.loadSchemaTreeSilently();
                // The second argument is true only for one specific SoftwareVersionType value, the
                // same test the schema list uses.
                ReportSchema schema = ReportSchemaHandler.getSchema(info.MockSchemaPath, info.Version == SoftwareVersionType.SharePeptide);
                // Only the mock schema's filters and processes are applied; its columns are not
                // used.
                this.updateFilterTreeWithSchema(schema.Filters, schema.Processes);
                this.filtersPanel.Padding = new Padding(0, 0, 0, 0);
            }
            else if (mode == ReportDisplayMode.Normal)
            {
                this.initGUI();
                List<ReportFormat> formatList = new List<ReportFormat>() { ReportFormat.Normal, ReportFormat.PivotReport };
                this.initializeDefaultFilters(formatList);
                this.loadRowFilterTree(info.DefaultReportFormat);
                this.loadSchemaTreeSilently();
                List<ReportFormat> formatList2 = new List<ReportFormat>() { ReportFormat.Normal, ReportFormat.PivotReport };
                this.initializeDefaultColumns(formatList2);
                List<ReportFormat> formatList3 = new List<ReportFormat>(){ ReportFormat.Normal, ReportFormat.PivotReport };
                this.initializeDefaultProcesses(formatList3);
                // Unlike the full mock, the column tree here follows the default format.
                this.loadColumnSelectionTree(info.DefaultReportFormat);
                if (this.IsHandleCreated)
                {
                    Console.WriteLine("Report Panel Handle created...");
                    if (info.DefaultSchema != null)
                    {
                        Console.WriteLine("Loading Schema Tree...");
                        this.loadSchemaTree(info.DefaultSchema, info.DefaultReportFormat);
                    }
                    else
                    {
                        this.loadReport();
                    }
                } else {
                    // Removing the handler before adding it keeps exactly one subscription if this
                    // path runs twice.
                    this.HandleCreated -= new EventHandler(OnLoad_HandleCreated);
                    this.HandleCreated += new EventHandler(OnLoad_HandleCreated);
                }
            }
            else if (mode == ReportDisplayMode.NormalWithoutDataGrid)
            {
                this.loadBlankPage();
                this.initGUI();
                List<ReportFormat> formatList = new List<ReportFormat>() { ReportFormat.Normal, ReportFormat.PivotReport };
                this.initializeDefaultFilters(formatList);
                this.loadRowFilterTree(info.DefaultReportFormat);
                this.loadSchemaTreeSilently();
                List<ReportFormat> formatList2 = new List<ReportFormat>() { ReportFormat.Normal, ReportFormat.PivotReport };
                this.initializeDefaultColumns(formatList2);
                List<ReportFormat> formatList3 = new List<ReportFormat>() { ReportFormat.Normal, ReportFormat.PivotReport };
                this.initializeDefaultProcesses(formatList3);
                this.loadColumnSelectionTree(ReportFormat.Normal);
                this.txtExportLink.Visible = true; // export link has to be initialized as true at first and after the first time it will not have to
            }
            
        }

        /// <summary>
        /// Deferred default-schema selection for Normal mode, run when the window handle appears.
        /// </summary>
        void OnLoad_HandleCreated(object sender, EventArgs e)
        {
            this.loadSchemaTree(info.DefaultSchema, info.DefaultReportFormat);
        }

        /// <summary>
        /// Adds a full-size label with the waiting text to the data area. The flag set first lets
        /// removeBlankPage run once later.
        /// </summary>
        private void loadBlankPage()
        {
            this.isPanelBlank = true;

            this.dataViewPanel.Controls.Add(this.blankPanel);
            this.blankPanelLabel.Text = blankPanelText;
            this.blankPanelLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.blankPanelLabel.Dock = DockStyle.Fill;

            this.blankPanel.Controls.Add(this.blankPanelLabel);
            this.blankPanel.Dock = DockStyle.Fill;
            this.blankPanelLabel.BringToFront();
            this.blankPanelLabel.AutoSize = false;
        }

        /// <summary>
        /// Empties loadPanel before returning a new label with the animated image, so after the
        /// caller adds it a repeated initGUI call still leaves only one image in the panel.
        /// </summary>
        private RadLabel getLoadingGIF()
        {
            RadLabel gifPanel = new RadLabel();
            this.loadPanel.Dock = DockStyle.Fill;
            this.loadPanel.Controls.Clear();
            gifPanel.ImageAlignment = ContentAlignment.MiddleCenter;
            gifPanel.Dock = DockStyle.Fill;
            gifPanel.AutoSize = false;
            gifPanel.Image = ReportManager.Properties.Resources.IDLE_TELVOTRO_GIF;
            return gifPanel;
        }

        /// <summary>
        /// Builds the no-data panel, the schema groups and the export area, and attaches the
        /// handlers of all three trees, the links and the menu items. Each handler is removed
        /// before it is added, so calling initGUI again, as removeBlankPage does, keeps one
        /// subscription per event.
        /// </summary>
        private void initGUI()
        {
            // Callers may run on a worker thread. The call is re-queued on the UI thread and
            // returns at once, so later statements in the caller can run before this setup does.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(initGUI));
                return;
            }

            // The loading image is placed here once; initializeReport shows loadPanel during
            // builds.
            this.loadPanel.Controls.Add(getLoadingGIF());

            this.dataViewPanel.PanelElement.PanelBorder.ForeColor = System.Drawing.Color.FromArgb(59, 90, 130);
                        
            // Tooltips of both trees are styled through toolTipTextNeeded.
            this.rowFilterTree.ShowNodeToolTips = true;
            this.columnSelectionTree.ShowNodeToolTips = true;

            columnSelectionTree.ToolTipTextNeeded -= toolTipTextNeeded;
            columnSelectionTree.ToolTipTextNeeded += toolTipTextNeeded;
            rowFilterTree.ToolTipTextNeeded -= toolTipTextNeeded;
            rowFilterTree.ToolTipTextNeeded += toolTipTextNeeded;
         
            Label lblMessage = new Label();
            this.noDataPanel.Dock = DockStyle.Fill;
            lblMessage.Text = noDataToDisplayMsg;
            lblMessage.BackColor = Color.White;
            lblMessage.TextAlign = ContentAlignment.MiddleCenter;
            lblMessage.Anchor = AnchorStyles.None;
            lblMessage.Dock = DockStyle.Fill;
            lblMessage.BringToFront();
            lblMessage.AutoSize = false;
            this.noDataPanel.Controls.Add(lblMessage);

            this.dataViewPanel.Controls.Add(this.noDataPanel);
            this.Controls.Remove(this.blankPanel);

            this.setLockSchemaPanel();

            // Schemas are renamed in place in the tree, and schemaTree_ValueValidating checks each
            // new name.
            this.schemaTree.CheckBoxes = false;
            this.schemaTree.AllowEdit = true;
            this.schemaTree.Edited -= schemaTree_Edited;
            this.schemaTree.Edited += schemaTree_Edited;
            this.schemaTree.Editing -= schemaTree_Editing;
            this.schemaTree.Editing += schemaTree_Editing;
            this.schemaTree.EditorInitialized -= schemaTree_EditorInitialized;
            this.schemaTree.EditorInitialized += schemaTree_EditorInitialized;
            this.schemaTree.ValueValidating -= schemaTree_ValueValidating;
            this.schemaTree.ValueValidating += schemaTree_ValueValidating;

            // Clearing the groups and re-adding them in this order fixes their indexes at 0 for
            // normal and 1 for pivot.
            this.schemaTree.Nodes.Clear();
           
            this.schemaTree.Nodes.Add(this.normalReportNode);
            this.schemaTree.Nodes.Add(this.runPivotReportNode);

            this.normalReportNode.Expand();
            this.runPivotReportNode.Expand();
            
            // The export area starts in its idle state, showing the export links.
            this.exportPanel.Controls.Add(this.getInActiveExportPanel());

            this.exportProgressBar.Dock = DockStyle.Fill;
            // Hidden until an export starts.
            this.exportProgressBar.Visible = false;
                                                
            this.columnSearchTextBox.TextChanging -= new Telerik.WinControls.TextChangingEventHandler(this.columnSearchTextBox_TextChanging);
            this.columnSearchTextBox.TextChanging += new Telerik.WinControls.TextChangingEventHandler(this.columnSearchTextBox_TextChanging);
            this.columnSearchTextBox.TextChanged -= new System.EventHandler(this.columnSearchTextBox_TextChanged);
            this.columnSearchTextBox.TextChanged += new System.EventHandler(this.columnSearchTextBox_TextChanged);
            
            this.schemaOptionsPanel.Resize -= new EventHandler(this.schemaOptionsPanel_Resize);
            this.schemaOptionsPanel.Resize += new EventHandler(this.schemaOptionsPanel_Resize);

            this.txtExportLink.Click -= new System.EventHandler(this.txtFileExportButton_Click);
            this.txtExportLink.Click += new System.EventHandler(this.txtFileExportButton_Click);

            this.dbExportLink.Click -= new System.EventHandler(this.dbExportLink_Click);
            this.dbExportLink.Click += new System.EventHandler(this.dbExportLink_Click);

            this.cancelTxtExportLink.Click -= new System.EventHandler(this.cancelExportLink_Click);
            this.cancelTxtExportLink.Click += new System.EventHandler(this.cancelExportLink_Click);
            
            //schemaTree
            this.schemaTree.SelectedNodeChanging -= new Telerik.WinControls.UI.RadTreeView.RadTreeViewCancelEventHandler(this.schemaTree_SelectedNodeChanging);
            this.schemaTree.SelectedNodeChanging += new Telerik.WinControls.UI.RadTreeView.RadTreeViewCancelEventHandler(this.schemaTree_SelectedNodeChanging);
            this.schemaTree.SelectedNodeChanged -= new Telerik.WinControls.UI.RadTreeView.RadTreeViewEventHandler(this.schemaTree_SelectedNodeChanged);
            this.schemaTree.SelectedNodeChanged += new Telerik.WinControls.UI.RadTreeView.RadTreeViewEventHandler(this.schemaTree_SelectedNodeChanged);
            this.schemaTree.NodeFormatting -= new Telerik.WinControls.UI.TreeNodeFormattingEventHandler(this.schemaTree_NodeFormatting);
            this.schemaTree.NodeFormatting += new Telerik.WinControls.UI.TreeNodeFormattingEventHandler(this.schemaTree_NodeFormatting);                                                
            this.schemaTree.NodeMouseDown -= new Telerik.WinControls.UI.RadTreeView.TreeViewMouseEventHandler(this.schemaTree_NodeMouseDown);
            this.schemaTree.NodeMouseDown += new Telerik.WinControls.UI.RadTreeView.TreeViewMouseEventHandler(this.schemaTree_NodeMouseDown);
            this.schemaTree.KeyDown -= new System.Windows.Forms.KeyEventHandler(this.schemaTree_KeyDown);
            this.schemaTree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.schemaTree_KeyDown);

            this.saveSchemaAsLink.Click -= new System.EventHandler(this.saveSchemaAsLink_Click);
            this.saveSchemaAsLink.Click += new System.EventHandler(this.saveSchemaAsLink_Click);
            this.saveSchemaLink.Click -= new System.EventHandler(this.saveSchemaLink_Click);
            this.saveSchemaLink.Click += new System.EventHandler(this.saveSchemaLink_Click);
            this.importSchemaLink.Click -= new System.EventHandler(this.importSchemaLink_Click);
            this.importSchemaLink.Click += new System.EventHandler(this.importSchemaLink_Click);
            this.exportSchemaLink.Click -= new System.EventHandler(this.exportSchemaLink_Click);
            this.exportSchemaLink.Click += new System.EventHandler(this.exportSchemaLink_Click);

            //columnSelectionTree
            this.columnSelectionTree.NodeCheckedChanged -= new Telerik.WinControls.UI.TreeNodeCheckedEventHandler(this.columnSelectionTree_NodeCheckedChanged);
            this.columnSelectionTree.NodeCheckedChanged += new Telerik.WinControls.UI.TreeNodeCheckedEventHandler(this.columnSelectionTree_NodeCheckedChanged);
            this.columnSelectionTree.NodeCheckedChanging -= new Telerik.WinControls.UI.RadTreeView.RadTreeViewCancelEventHandler(this.columnSelectionTree_NodeCheckedChanging);
            this.columnSelectionTree.NodeCheckedChanging += new Telerik.WinControls.UI.RadTreeView.RadTreeViewCancelEventHandler(this.columnSelectionTree_NodeCheckedChanging);
            this.columnSelectionTree.NodeMouseClick -= new Telerik.WinControls.UI.RadTreeView.TreeViewEventHandler(this.columnSelectionTree_NodeMouseClick);
            this.columnSelectionTree.NodeMouseClick += new Telerik.WinControls.UI.RadTreeView.TreeViewEventHandler(this.columnSelectionTree_NodeMouseClick);
            this.columnSelectionTree.Edited -= new Telerik.WinControls.UI.TreeNodeEditedEventHandler(this.columnSelectionTree_Edited);
            this.columnSelectionTree.Edited += new Telerik.WinControls.UI.TreeNodeEditedEventHandler(this.columnSelectionTree_Edited);
            this.columnSelectionTree.EditorInitialized -= new Telerik.WinControls.UI.TreeNodeEditorInitializedEventHandler(this.columnSelectionTree_EditorInitialized);
            this.columnSelectionTree.EditorInitialized += new Telerik.WinControls.UI.TreeNodeEditorInitializedEventHandler(this.columnSelectionTree_EditorInitialized);
            this.columnSelectionTree.ValueValidating -= new Telerik.WinControls.UI.TreeNodeValidatingEventHandler(this.columnSelectionTree_ValueValidating);
            this.columnSelectionTree.ValueValidating += new Telerik.WinControls.UI.TreeNodeValidatingEventHandler(this.columnSelectionTree_ValueValidating);

            //rowFilterTree
            this.rowFilterTree.EditorRequired -= new Telerik.WinControls.UI.RadTreeView.EditorRequiredHandler(this.rowFilterTree_EditorRequired);
            this.rowFilterTree.EditorRequired += new Telerik.WinControls.UI.RadTreeView.EditorRequiredHandler(this.rowFilterTree_EditorRequired);
            this.rowFilterTree.NodeCheckedChanged -= new Telerik.WinControls.UI.TreeNodeCheckedEventHandler(this.rowFilterTree_NodeCheckedChanged);
            this.rowFilterTree.NodeCheckedChanged += new Telerik.WinControls.UI.TreeNodeCheckedEventHandler(this.rowFilterTree_NodeCheckedChanged);
            this.rowFilterTree.NodeMouseClick -= new Telerik.WinControls.UI.RadTreeView.TreeViewEventHandler(this.rowFilterTree_NodeMouseClick);
            this.rowFilterTree.NodeMouseClick += new Telerik.WinControls.UI.RadTreeView.TreeViewEventHandler(this.rowFilterTree_NodeMouseClick);
            this.rowFilterTree.Edited -= new Telerik.WinControls.UI.TreeNodeEditedEventHandler(this.rowFilterTree_Edited);
            this.rowFilterTree.Edited += new Telerik.WinControls.UI.TreeNodeEditedEventHandler(this.rowFilterTree_Edited);
            this.rowFilterTree.EditorInitialized -= new Telerik.WinControls.UI.TreeNodeEditorInitializedEventHandler(this.rowFilterTree_EditorInitialized);
            this.rowFilterTree.EditorInitialized += new Telerik.WinControls.UI.TreeNodeEditorInitializedEventHandler(this.rowFilterTree_EditorInitialized);
            this.rowFilterTree.ValueValidating -= new Telerik.WinControls.UI.TreeNodeValidatingEventHandler(this.rowFilterTree_ValueValidating);
            this.rowFilterTree.ValueValidating += new Telerik.WinControls.UI.TreeNodeValidatingEventHandler(this.rowFilterTree_ValueValidating);
            this.rowFilterTree.CreateNodeElement -= RowFilterTree_CreateNodeElement;
            this.rowFilterTree.CreateNodeElement += RowFilterTree_CreateNodeElement;
            this.rowFilterTree.ParameterChanged -= RowFilterTree_ParameterChanged;
            this.rowFilterTree.ParameterChanged += RowFilterTree_ParameterChanged;
            this.rowFilterTree.NodeFormatting -= RowFilterTree_NodeFormatting;
            this.rowFilterTree.NodeFormatting += RowFilterTree_NodeFormatting;
            // Lets the custom WHERE_IN elements be taller than standard rows.
            this.rowFilterTree.AllowArbitraryItemHeight = true;
         
            this.schemaLockMenu.Click -= new System.EventHandler(this.schemaLockMenu_Click);
            this.schemaLockMenu.Click += new System.EventHandler(this.schemaLockMenu_Click);
            this.schemaUnLockMenu.Click -= new System.EventHandler(this.schemaUnLockMenu_Click);
            this.schemaUnLockMenu.Click += new System.EventHandler(this.schemaUnLockMenu_Click);
            this.removeSchemaMenu.Click -= new System.EventHandler(this.removeSchemaMenu_Click);
            this.removeSchemaMenu.Click += new System.EventHandler(this.removeSchemaMenu_Click);
        }

        /// <summary>
        /// WHERE_IN parameter nodes get a CustomParameterNodeElement from
        /// RowFilterTree_CreateNodeElement, so their content element can be cast here. Each
        /// formatting pass refreshes the autocomplete box with the current loading flag.
        /// </summary>
        private void RowFilterTree_NodeFormatting(object sender, TreeNodeFormattingEventArgs e)
        {
            if(e.Node is ParameterNode)
            {
                ParameterNode node = (ParameterNode) e.Node;
                if(node.FilterType == FilterType.WHERE_IN)
                {
                    ((CustomContentElement)e.NodeElement.ContentElement).updateAutoCompleteBox(loadingSchema);
                }
            }
        }

        /// <summary>
        /// A parameter change reloads the grid only when its parent filter is checked. A change
        /// under an unchecked filter or under a process node only marks the schema changed, and
        /// during a schema load nothing happens, since the load sets every parameter itself.
        /// </summary>
        private void RowFilterTree_ParameterChanged(object sender, EventArgs e)
        {
            if(!loadingSchema)
            {
                // Only a parameter sitting directly under a FilterNode qualifies.
                if(sender is ParameterNode && ((ParameterNode) sender).Parent is FilterNode)
                {
                    FilterNode filter = (FilterNode)((ParameterNode)sender).Parent;
                    if (filter.Checked)
                    {
                        reloadReportDataGrid();
                    }
                }
                setSchemaChanged(true);
            }
        }

        /// <summary>
        /// Picks the element type for each node: the custom element with its autocomplete box for
        /// WHERE_IN parameters, the standard element for all others.
        /// </summary>
        private void RowFilterTree_CreateNodeElement(object sender, CreateTreeNodeElementEventArgs e)
        {
            
            if (e.Node is ParameterNode && ((ParameterNode)e.Node).FilterType == FilterType.WHERE_IN)
            {
                // Only this element type has the autocomplete content that NodeFormatting updates.
                e.NodeElement = new CustomParameterNodeElement();
            }
            else
            {
                e.NodeElement = new DefaultTreeNodeElement();
            }
        }
       
        /// <summary>
        /// Applies the shared tooltip template to the tooltips of both trees.
        /// </summary>
        private void toolTipTextNeeded(object sender, ToolTipTextNeededEventArgs e)
        {
            GuiTemplates.TooltipTemplate.ToTemplateSettings(e.ToolTip);
        }
        
        /// <summary>
        /// Locked schemas cannot be renamed in place.
        /// </summary>
        private void schemaTree_Editing(object sender, TreeNodeEditingEventArgs e)
        {
            if (e.Node is ReportSchemaNode && ((ReportSchemaNode)e.Node).Schema.Locked)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// An in-place rename saves the panel's current columns, filters and processes under the
        /// new name, with the old lock state and format, then deletes the old file. For example,
        /// renaming A to B in the normal group writes B and deletes A; the watcher's deletion
        /// handling then selects B through renamedSchema. An empty name is refused, and an existing
        /// name needs the overwrite prompt.
        /// </summary>
        private void schemaTree_ValueValidating(object sender, TreeNodeValidatingEventArgs e)
        {
            if (e.NewValue != null && !string.IsNullOrEmpty(e.NewValue.ToString()))
            {
                string newValueStr = e.NewValue.ToString();
                ReportSchema oldSchema = this.getSelectedSchema();
                // An unchanged name is accepted without touching any file.
                if (newValueStr.Equals(oldSchema.Key))
                {
                    return;
                }
                // The new name serves as both of the first two constructor arguments, as for every
                // schema made in this panel.
                ReportSchema newSchema = new ReportSchema(newValueStr, newValueStr, oldSchema.Locked, oldSchema.Format);
                if (!checkSchemaNameExists(newSchema) || allowRenamingOfExistingSchema())
                {
                    // renamedSchema and newSchemaName are set before any file changes, because the
                    // watcher handlers read them.
                    renamedSchema = newSchema;
                    newSchemaName = newSchema.Key;
                    this.saveSchema(newSchema, true, newSchema.Locked);
                    toBeDeletedSchema = oldSchema;
                    // removeSchema also sets activeReport, which makes the watcher handlers select
                    // a schema rather than refresh silently.
                    removeSchema();                    
                }
                else
                {
                    // Declining the overwrite keeps the editor's old value.
                    e.Cancel = true;
                }
            }
            else
            {
                e.Cancel = true;
            }
        }

        private void schemaTree_Edited(object sender, TreeNodeEditedEventArgs e)
        {

        }

        private void schemaTree_EditorInitialized(object sender, TreeNodeEditorInitializedEventArgs e)
        {
            // The editor starts from the node's visible label.
            e.Editor.Value = e.Node.Text; 
        }

        /// <summary>
        /// Group nodes are never left selected and are drawn without fill or border, so only schema
        /// nodes look selectable.
        /// </summary>
        private void schemaTree_NodeFormatting(object sender, TreeNodeFormattingEventArgs e)
        {
            if (!(e.Node is ReportSchemaNode))
            {
                // A group node selected by a click is unselected again during formatting.
                if (e.NodeElement.IsSelected)
                {
                    e.Node.Selected = false;
                }
                e.NodeElement.DrawFill = false;
                e.NodeElement.BorderColor = Color.Transparent;
            }
        }
        #region Export
        /// <summary>
        /// Builds the args from the suggested name, the root object and the schema name.
        /// Subscribers may replace the name, and the args' ExportFileName is returned either way.
        /// </summary>
        private string OnExportNameRequested(string name, object entity, string reportTypeEntity)
        {
            ExportNameRequestEventArgs args = new ExportNameRequestEventArgs(entity, name, reportTypeEntity);
            if (this.ExportNameRequested != null)
            {
                ExportNameRequested(this, args);
            }
            return args.ExportFileName;
        }
        #endregion

        #region Schema import/export

        /// <summary>
        /// Imports through the menu path: the chosen .rs file is parsed, and the panel's current
        /// column, filter and process state is saved unlocked under the imported schema's key and
        /// format. That schema is then selected.
        /// </summary>
        private void importSchemaMenu_Click(object sender, System.EventArgs e)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog openFileDialog1 = System.Windows.Forms.SmartFileDialog.getOpenFileDialog("ImportReportSchema");
                openFileDialog1.Filter = "Report Schema (*.rs)|*.rs";
                // GetExtension keeps the dot, and Equals is case-sensitive, so only an exact
                // lower-case .rs extension passes.
                if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK && System.IO.Path.GetExtension(openFileDialog1.FileName).Equals(".rs"))
                {
                    ReportSchema schema = ReportSchemaHandler.getSchema(openFileDialog1.FileName, false);
                    if (schema != null)
                    {
                        this.saveSchema(schema, true, false);
                        this.setSelectedSchema(schema);
                    }                    
                }
                openFileDialog1.Dispose();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        private void exportSchemaMenu_Click(object sender, System.EventArgs e)
        {
            
        }

        /// <summary>
        /// Copies the schema's file to the chosen path, deleting any existing target first. The
        /// Default schema is refused with a warning in the log instead of being copied.
        /// </summary>
        private void exportReportSchema(ReportSchema schema, string fileName)
        {
            if (!schema.Key.Equals(defaultSchemaName))
            {
                if (System.IO.File.Exists(fileName))
                {
                    System.IO.File.Delete(fileName);
                }
                // The source path is rebuilt from the key, the format's name addition and the
                // schema extension, the same naming the link import writes with.
                string oldName = Path.Combine(info.SchemaDirPath, schema.Key + ReportSchemaHandler.getSchemaFileNameAddition(schema.Format) + ReportSchemaHandler.getSchemaFileExtension());
                FileUtil.Copy(oldName, fileName);
            }
            else
            {
                MessageLoggerNS.MessageLogger.getInstance().logLine("Cannot export default schema!", MessageLoggerNS.ErrorLevel.WARNING);
            }           
        }

        #endregion

        #region schema watchers
        /// <summary>
        /// Temporary files written during serialisation, recognised by their TEMP_SCHEMA_STRING
        /// ending, are ignored, as are events that arrive before the window handle exists. The flag
        /// lets the selection that follows load.
        /// </summary>
        void schemaWatcher_Created(object sender, FileSystemEventArgs e)
        {
            try
            {
                if (this.IsHandleCreated && !e.FullPath.EndsWith(SchemaSerializer.TEMP_SCHEMA_STRING))
                {
                    this.legalSchemaIndexChange = true;
                    tryLoadNewSchema(e.FullPath);
                }
            }
            catch (Exception err)
            {
                MessageLoggerNS.MessageLogger.getInstance().logLine("schema watcher (file creation): " + err.Message, MessageLoggerNS.ErrorLevel.ERROR, MessageLoggerNS.MessageType.BUG, err);
                Console.WriteLine(err);
            }
        }

        /// <summary>
        /// A rename onto a final schema file name is treated like a creation of that file, with the
        /// same log text as the creation handler.
        /// </summary>
        void schemaWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            try
            {
                if (this.IsHandleCreated && !e.FullPath.EndsWith(SchemaSerializer.TEMP_SCHEMA_STRING))
                {
                    this.legalSchemaIndexChange = true;
                    tryLoadNewSchema(e.FullPath);
                }
            }
            catch (Exception err)
            {
                MessageLoggerNS.MessageLogger.getInstance().logLine("schema watcher (file creation): " + err.Message, MessageLoggerNS.ErrorLevel.ERROR, MessageLoggerNS.MessageType.BUG, err);
                Console.WriteLine(err);
            }
        }

        /// <summary>
        /// Unlike creation, deletion is handled without a handle check, and only the file name, not
        /// the full path, is passed on.
        /// </summary>
        void schemaWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            try
            {
                if (!e.FullPath.EndsWith(SchemaSerializer.TEMP_SCHEMA_STRING))
                {
                    this.tryDeleteSchema(e.Name);
                }
            }
            catch (Exception err)
            {
                MessageLoggerNS.MessageLogger.getInstance().logLine("schema watcher (file deletion): " + err.Message, MessageLoggerNS.ErrorLevel.ERROR, MessageLoggerNS.MessageType.BUG, err);
                Console.WriteLine(err);
            }
        }

        /// <summary>
        /// Every change is passed on with the file's relative name, temporary files included;
        /// tryUpdateChangedSchema compares names to decide what to do.
        /// </summary>
        void schemaWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            try
            {
                if (this.IsHandleCreated)
                {
                    tryUpdateChangedSchema(e.Name);
                }
            }
            catch (Exception err)
            {
                MessageLoggerNS.MessageLogger.getInstance().logLine("schema watcher (file changed): " + err.Message, MessageLoggerNS.ErrorLevel.ERROR, MessageLoggerNS.MessageType.BUG, err);
                Console.WriteLine(err);
            }
        }

        /// <summary>
        /// Runs on the UI thread. After an action started in this panel that set newSchemaName, the
        /// new schema is selected without reloading the report, since its content was just saved
        /// from the current state. Otherwise the list is refreshed and the previous selection kept.
        /// </summary>
        private void tryLoadNewSchema(string newSchemaFilePath)
        {
            if (this.InvokeRequired)
            {
                // The watcher thread queues the call and returns; the schema work runs on the UI
                // thread.
                this.BeginInvoke(new Action<string>(tryLoadNewSchema), newSchemaFilePath);
                return;
            }
            string newSchemaName = this.newSchemaName;

            if (newSchemaName != null && this.activeReport)
            {
                // loadSchemaTree selects the new node with events active, and clearing this flag
                // makes the resulting loadSchema call skip loading once.
                this.legalReportLoading = false;
                // The file is parsed only to learn which key and format to select.
                ReportSchema schema = ReportSchemaHandler.getSchema(newSchemaFilePath, true);
                this.loadSchemaTree(schema.Key, schema.Format);
            }
            else
            {
                // Outside a panel action, the list is refreshed silently and the previous
                // selection restored by key.
                this.loadSchemaTreeSilently();
            }            
        }

        /// <summary>
        /// After a deletion started here, the rename target is selected if there is one, otherwise
        /// the schema just above the deleted one, or the first remaining schema of its format when
        /// none is above. legalReportLoading is set so that this selection
        /// does load. A deletion from outside the panel only refreshes the list, with loading
        /// suppressed once. Nothing happens when no node is selected.
        /// </summary>
        private void tryDeleteSchema(string newSchemaFileName)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<string>(tryDeleteSchema), newSchemaFileName);
                return;
            }
            // The selected node's text serves only as a guard: with nothing selected, the deletion
            // is ignored.
            string selectedSchemaName = this.getSelectedSchemaName();
            if (selectedSchemaName != null)
            {
                // Any selection that follows is allowed to load.
                this.legalSchemaIndexChange = true;
                if (this.activeReport && this.toBeDeletedSchema != null)
                {
                    this.toBeDeletedSchema = null;
                    this.legalReportLoading = true;
                    if (renamedSchema != null)
                    {
                        this.loadSchemaTree(renamedSchema.Key, renamedSchema.Format);
                        this.renamedSchema = null;
                    }
                    else
                    {
                        // The tree has not been rebuilt yet, so the selected node is still the
                        // deleted schema's node, and the node above it is its earlier sibling.
                        ReportSchema schemaBeforeSelected = this.getSchemaAboveSelectedSchema();
                        if (schemaBeforeSelected != null)
                        {
                            this.loadSchemaTree(schemaBeforeSelected.Key, schemaBeforeSelected.Format);
                        }
                        else
                        {
                            // Example: deleting the first of several pivot schemas finds no node
                            // above it. After the rebuild its key is gone, the index -1 becomes 0,
                            // and the first remaining pivot schema is selected.
                            ReportSchema deletedSchema = this.getSelectedSchema();
                            this.loadSchemaTree(deletedSchema.Key, deletedSchema.Format);
                        }
                    }
                }
                else
                {
                    // A deletion from outside, or one without a pending target, refreshes the list
                    // silently, and the flag blocks one load in case a selection event still
                    // fires.
                    this.legalReportLoading = false;
                    this.loadSchemaTreeSilently();
                }
            }            
        }

        /// <summary>
        /// Handles a changed schema file by comparing the selected schema's FileName with the
        /// changed file's name without extension. An outside change to the selected file reloads
        /// its content. A change to another file while an action from this panel is active moves
        /// the selection to that schema without reloading the report.
        /// </summary>
        private void tryUpdateChangedSchema(string newSchemaFileName)
        {
            // Nothing happens before the handle exists, since BeginInvoke needs one.
            if (this.IsHandleCreated)
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new Action<string>(tryUpdateChangedSchema), newSchemaFileName);
                    return;
                }
                ReportSchema schema = this.getSelectedSchema();
                if (schema != null)
                {
                    string selectedSchemaName = schema.FileName;
                    string newSchemaName = Path.GetFileNameWithoutExtension(newSchemaFileName);// makes it compatible with new file name that includes format id

                    // The selected schema's own file changed while no panel action is running: the
                    // list is rebuilt and the file's content reapplied, then the next
                    // parameterless load is blocked.
                    if (selectedSchemaName.Equals(newSchemaName) && !this.activeReport)  
                    {
                        this.loadSchemaTreeSilently();
                        // getSelectedSchema is called again because the rebuild created new schema
                        // objects from the files.
                        loadSchema(this.getSelectedSchema());
                        this.legalSchemaIndexChange = false;
                    }
                    else if (!selectedSchemaName.Equals(newSchemaName) && this.legalSchemaIndexChange && this.activeReport)
                    {
                        // Setting SelectedNode below may still trigger loadSchema, and this flag
                        // makes that call skip loading once.
                        this.legalReportLoading = false;
                        int parentIndex = 0;
                        // The last argument switches matching from Key to the schema's FileName,
                        // which is what the file name without extension is compared with.
                        int selectedIndex = this.getSelectedSchemaIndex(newSchemaName, schema.Format, ref parentIndex, true);
                        if (selectedIndex >= 0)
                        {
                            // Selecting by index raises the selection events; loadSchema skips the
                            // load because legalReportLoading was cleared above.
                            this.schemaTree.SelectedNode = schemaTree.Nodes[parentIndex].Nodes[selectedIndex];                            
                            this.currentSelectedSchema = ((ReportSchemaNode)this.schemaTree.SelectedNode).Schema;                            
                        }
                    }
                }
            } 
        }
        #endregion

        /// <summary>
        /// Builds a new idle export area holding the shared link controls. Adding a control to a
        /// new parent removes it from the old one, so earlier panels lose the links. The DB link
        /// sits 30 pixels to the right of the text link and appears only from
        /// SoftwareVersionType.Inception upward when DB export is supported.
        /// </summary>
        private RadPanel getInActiveExportPanel()
        {
            BorderlessPanel panel = new BorderlessPanel();
            panel.Dock = System.Windows.Forms.DockStyle.Fill;
            panel.Controls.Add(this.txtExportLink);
            // The text link sits 3 pixels from the left, and the DB link on the same row.
            this.txtExportLink.Left = 3;
            this.dbExportLink.Top = this.txtExportLink.Top;
            this.dbExportLink.Left = txtExportLink.Width + 30;
            if (this.info.Version >= SoftwareVersionType.Inception && info.SupportsDBExport)
            {
                panel.Controls.Add(this.dbExportLink);
            }

            return panel;
        }

        /// <summary>
        /// Builds the busy export area: the Cancel link at the left, with the status panel holding
        /// the progress bar docked at the bottom.
        /// </summary>
        private RadPanel getActiveExportPanel()
        {
            BorderlessPanel panel = new BorderlessPanel();
            this.cancelTxtExportLink.Left = 10;

            this.statusPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            // The status strip is 25 pixels high, padded 5 pixels on the right and 8 at the
            // bottom.
            this.statusPanel.Size = new Size(150, 25);
            this.statusPanel.Padding = new Padding(0, 0, 5, 8);
            this.statusPanel.TabIndex = 0;
            this.statusPanel.Controls.Add(this.exportProgressBar);

            panel.Dock = System.Windows.Forms.DockStyle.Fill;
            panel.Padding = new Padding(8, 0, 0, 0);
            panel.Controls.Add(this.cancelTxtExportLink);
            panel.Controls.Add(this.statusPanel);

            return panel;
        }

        

        #region GUI event handlers
        
        /// <summary>
        /// Deferred reload, queued by reloadReportDataGrid when the handle did not exist yet.
        /// </summary>
        private void ReportPanel_HandleCreated(object sender, EventArgs e)
        {
            // Cleared so that initializeReport starts a build.
            this.isReportInitialized = false;
            loadReport();
        }
      
        #endregion

        #region Exp/Import/ReportManager event invokers
        /// <summary>
        /// Raised from the file export click once the user has chosen a file.
        /// </summary>
        protected void OnExporting(DataExportingEventArgs args)
        {
            if (this.Exporting != null)
            {
                this.Exporting(this, args);
            }
        }

        /// <summary>
        /// OnEntryProcessed and OnEntryProcessing both ignore their sender parameter and always
        /// pass this panel.
        /// </summary>
        protected void OnEntryProcessed(object sender, EntryProcessEventArgs data)
        {
            if (this.EntryProcessed != null)
            {
                this.EntryProcessed(this, data);
            }
        }

        protected void OnEntryProcessing(object sender, EntryProcessEventArgs data)
        {
            if (this.EntryProcessing != null)
            {
                this.EntryProcessing(this, data);
            }
        }
        /// <summary>
        /// Unlike the other invokers, this one passes the given sender through.
        /// </summary>
        protected void OnKitExportFinished(object sender, KitExportFinishedEventArgs args)
        {
            if(this.KitExported != null)
            {
                this.KitExported(sender, args);
            }
        }
        /// <summary>
        /// Forwards the DB export request with this panel as sender.
        /// </summary>
        protected void OnDBExportFormRequested(object sender, DBExportEventArgs data)
        {
            if (this.DBExportFormRequested != null)
            {
                this.DBExportFormRequested(this, data);
            }
        }
        #endregion

        #region Schema panel
        
        /// <summary>
        /// Rebuilds the schema options with the four links stacked at a left offset of 5. With link
        /// heights of 20, for example, Save As sits at 8, Save at 38, Import at 78 and Export at
        /// 98. The Save link's visibility is left unchanged, so loadSchema and
        /// setEditableSchemaPanel decide it.
        /// </summary>
        public void setLockSchemaPanel()
        {
            // Clearing and re-adding the links also removes any name box shown by
            // loadNewSchemaTextBox.
            this.schemaOptionsPanel.Controls.Clear();
            this.schemaOptionsPanel.Controls.Add(this.saveSchemaAsLink);
            this.schemaOptionsPanel.Controls.Add(this.saveSchemaLink);
            this.schemaOptionsPanel.Controls.Add(this.importSchemaLink);
            this.schemaOptionsPanel.Controls.Add(this.exportSchemaLink);
            this.importSchemaLink.Visible = true;
            this.exportSchemaLink.Visible = true;
            int leftOffset = 5;
            this.saveSchemaAsLink.Left = leftOffset;
            this.saveSchemaLink.Left = leftOffset;
            this.importSchemaLink.Left = leftOffset;
            this.exportSchemaLink.Left = leftOffset;
            this.saveSchemaAsLink.Top = 8;
            this.saveSchemaLink.Top = this.saveSchemaAsLink.Top + this.saveSchemaLink.Height + 10;
            this.importSchemaLink.Top = this.saveSchemaLink.Top + this.importSchemaLink.Height + 20;
            this.exportSchemaLink.Top = this.saveSchemaLink.Top + this.saveSchemaLink.Height + 40;
        }

        /// <summary>
        /// Shows the Save link and keeps it disabled until an edit marks the schema changed.
        /// </summary>
        public void setEditableSchemaPanel()
        {
            this.setLockSchemaPanel();
            this.saveSchemaLink.Visible = true;
            this.setSchemaChanged(false);
        }

        /// <summary>
        /// Keeps the Save link enabled exactly while unsaved changes exist.
        /// </summary>
        private void setSchemaChanged(bool status)
        {
            this.saveSchemaLink.Enabled = status;
            this.schemaChanged = status;
        }

        /// <summary>
        /// Refills both groups from the schema directory with selection events suspended, so no
        /// schema loads, no save prompt appears and the report is not rebuilt. It reselects the
        /// previous schema by key, or the first schema of the default format when none was loaded
        /// yet.
        /// </summary>
        private void loadSchemaTreeSilently()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(loadSchemaTreeSilently));
                return;
            }
            // Before the tree element exists, nothing is rebuilt.
            if (schemaTree.TreeViewElement != null)
            {
                // Set before clearing, because removing the selected node changes the selection.
                this.suspendNodeSelectionEvents = true;
                this.runPivotReportNode.Nodes.Clear();
                this.normalReportNode.Nodes.Clear();
                // The list is read with the default schema name and format; the last argument is
                // true only for one specific SoftwareVersionType value.
                List<ReportSchema> schemaList = ReportSchemaHandler.getSchemas(info.SchemaDirPath, info.DefaultSchema, info.DefaultReportFormat, info.Version == SoftwareVersionType.SharePeptide);
                normalReportNode.Expand();
                runPivotReportNode.Expand();
                foreach (ReportSchema schema in schemaList)
                {
                    ReportSchemaNode schemaNode = new ReportSchemaNode(schema.Label, schema.Key, schema);
                    // Locked schemas carry a lock icon, and schemas of formats other than the two
                    // groups are not shown.
                    if (schema.Locked)
                    {
                        schemaNode.Image = EnvironmentVariables.ImageUtil.getIconFromResourceAsImage(IconHandler.getIconFromResource(IconHandler.LOCK_16_ICO_KEY), 0);
                    }
                    if (schema.Format == ReportFormat.Normal)
                    {
                        this.normalReportNode.Nodes.Add(schemaNode);
                    }
                    else if (schema.Format == ReportFormat.PivotReport)
                    {
                        this.runPivotReportNode.Nodes.Add(schemaNode);
                    }
                }

                if(currentSelectedSchema != null)
                {
                    int parentIndex = 0;
                    int index = getSelectedSchemaIndex(currentSelectedSchema.Key, currentSelectedSchema.Format, ref parentIndex);
                    // A key that no longer exists gives -1, which falls back to the first node of
                    // its group.
                    index = Math.Max(index, 0);
                    setSelectedNodeByIndex(currentSelectedSchema.Format, index);
                }
                else
                {
                    // With no remembered schema, the first schema of the default format is
                    // selected.
                    this.setSelectedNodeByIndex(info.DefaultReportFormat, 0);
                }
                this.schemaTree.Refresh();
                // Selection events come back only after the new selection is in place.
                this.suspendNodeSelectionEvents = false;
            }
        }

        /// <summary>
        /// Selects a node by position in the group of the given format; other formats leave the
        /// selection unchanged.
        /// </summary>
        private void setSelectedNodeByIndex(ReportFormat format, int index)
        {
            if(format == ReportFormat.Normal)
            {
                this.schemaTree.SelectedNode = this.normalReportNode.Nodes[index];
            }
            else if(format == ReportFormat.PivotReport)
            {
                this.schemaTree.SelectedNode = this.runPivotReportNode.Nodes[index];
            }
        }

        /// <summary>
        /// Rebuilds both groups like the silent version, but then selects the requested schema with
        /// selection events active. SelectedNodeChanged fires, and the gate flags in the
        /// parameterless loadSchema decide whether to load. A null key falls back to the silent
        /// rebuild.
        /// </summary>
        private void loadSchemaTree(string schemaKey, ReportFormat selectedSchemaFormat)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<string, ReportFormat>(loadSchemaTree), schemaKey, selectedSchemaFormat);
                return;
            }
            if (schemaKey != null)
            {
                this.suspendNodeSelectionEvents = true;
                // For the Default schema, the suspension is lifted before the groups are cleared
                // and refilled, so selection changes caused by the rebuild also reach the
                // handlers.
                if (schemaKey.Equals(defaultSchemaName))
                {
                    suspendNodeSelectionEvents = false;
                }
                this.runPivotReportNode.Nodes.Clear();
                this.normalReportNode.Nodes.Clear();
                List<ReportSchema> schemaList = ReportSchemaHandler.getSchemas(info.SchemaDirPath, info.DefaultSchema, info.DefaultReportFormat, info.Version == SoftwareVersionType.SharePeptide);
                foreach (ReportSchema schema in schemaList)
                {
                    ReportSchemaNode schemaNode = new ReportSchemaNode(schema.Label, schema.Key, schema);
                    if (schema.Locked)
                    {
                        schemaNode.Image = EnvironmentVariables.ImageUtil.getIconFromResourceAsImage(IconHandler.getIconFromResource(IconHandler.LOCK_16_ICO_KEY), 0); 
                    }
                    if(schema.Format == ReportFormat.Normal)
                    {
                        this.normalReportNode.Nodes.Add(schemaNode);
                    }
                    else if(schema.Format == ReportFormat.PivotReport)
                    {
                        this.runPivotReportNode.Nodes.Add(schemaNode);
                    }                    
                }
                // Events are re-enabled before the selection below, so that selection reaches the
                // handlers.
                this.suspendNodeSelectionEvents = false;

                int parentIndex = 0;
                // Example: key B as the third schema of a non-empty pivot group sets parentIndex
                // to 1 and returns 2, so Nodes[1].Nodes[2] is selected. A key that is not found
                // returns -1, which the next line raises to 0.
                int selectedIndex = getSelectedSchemaIndex(schemaKey, selectedSchemaFormat, ref parentIndex);
                selectedIndex = Math.Max(selectedIndex, 0); // if there is no schema selected index will be -1 so we need to makes sure this is at least 0
                // If the pivot group is empty, parentIndex keeps 0, and the normal group is used.
                schemaTree.SelectedNode = schemaTree.Nodes[parentIndex].Nodes[selectedIndex];

                // Remembers the selection so that later silent rebuilds restore it.
                this.currentSelectedSchema = ((ReportSchemaNode)this.schemaTree.SelectedNode).Schema;

                this.schemaTree.Refresh();
            }
            else
            {
                // A null key rebuilds silently and keeps the previous selection.
                loadSchemaTreeSilently();
            }
        }

        /// <summary>
        /// Pressing Delete on the schema tree removes the selected schema through the same path as
        /// the menu, including the refusal for locked schemas.
        /// </summary>
        private void schemaTree_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                this.removeSchemaMenu_Click(null, null);
            }
        }

        /// <summary>
        /// Shows the schema menu only on a right click over the selected schema, compared by label.
        /// A locked schema gets the unlock item and any other schema the lock item, plus remove.
        /// </summary>
        private void schemaTree_NodeMouseDown(object sender, RadTreeViewMouseEventArgs e)
        {
            RadTreeNode currentNode = e.Node;

            if (currentNode != null && e.OriginalEventArgs.Button == MouseButtons.Right)
            {
                ReportSchema schema = getSelectedSchema();
                // Because the comparison is with the selected schema's label, right-clicking an
                // unselected node shows no menu.
                if (schema != null && schema.Label.Equals(currentNode.Text))
                {
                    schemaMenu.Items.Clear();
                    if (schema.Locked)
                    {
                        schemaMenu.TryAdd(schemaUnLockMenu);
                    }
                    else
                    {
                        schemaMenu.TryAdd(schemaLockMenu);
                    }
                    schemaMenu.TryAdd(removeSchemaMenu);
                    // The menu opens at the mouse position relative to the tree.
                    schemaMenu.Show(this.schemaTree, e.OriginalEventArgs.Location);                    
                }
            }
        }        

        /// <summary>
        /// Loads the newly selected schema unless the groups are being rebuilt; the gate flags in
        /// loadSchema decide whether loading really happens.
        /// </summary>
        private void schemaTree_SelectedNodeChanged(object sender, RadTreeViewEventArgs e)
        {
            if (!this.suspendNodeSelectionEvents)
            {
                loadSchema(); 
            }            
        }

        /// <summary>
        /// Decides whether a selection may change; non-schema nodes can never be selected. A change
        /// by mouse or keyboard first switches the column and filter trees to the new format, then
        /// asks about unsaved edits, and cancelling that prompt cancels the selection. Changes of
        /// other kinds prompt only when a load is allowed and a preview exists.
        /// </summary>
        private void schemaTree_SelectedNodeChanging(object sender, RadTreeViewCancelEventArgs e)
        {
            if (e.Node is ReportSchemaNode)
            {
                
                if (!this.suspendNodeSelectionEvents)
                {
                    // Only user-driven changes take this branch; other actions, such as selections
                    // made from code, reach the else-if branch.
                    if (e.Action == RadTreeViewAction.ByMouse || e.Action == RadTreeViewAction.ByKeyboard)
                    {
                        RadTreeNode selectedNode = e.Node;
                        if (selectedNode != null && selectedNode is ReportSchemaNode)
                        {
                            ReportSchema schema = ((ReportSchemaNode)selectedNode).Schema;
                            ReportSchema oldSchema = this.getSelectedSchema();

                            if (oldSchema.Format != schema.Format)
                            {
                                // The trees are swapped before the prompt, because a different
                                // format has different column and filter nodes.
                                this.loadColumnSelectionTree(schema.Format);
                                this.loadRowFilterTree(schema.Format);
                            }
                            // The prompt appears only when the key or the format differs, so
                            // reselecting the same schema asks nothing.
                            if (oldSchema != null && (!oldSchema.Key.Equals(schema.Key) || oldSchema.Format != schema.Format))
                            {
                                if (this.showSaveSchemaPopup())
                                {
                                    this.legalSchemaIndexChange = true;
                                    // Allowing the index change lets the SelectedNodeChanged that
                                    // follows load the new schema.
                                    selectedNode.Selected = true;                                    
                                }
                                else
                                {
                                    e.Cancel = true;
                                }
                            }                            
                        }                        
                    }
                    else if (this.legalSchemaIndexChange && this.reportView != null && !this.showSaveSchemaPopup())
                    {
                        e.Cancel = true;
                    }
                }                
            }
            else if (e.Node != null) // do not allow selecting pivot panel node or any other node that is not a schema node
            {
                // e.Node is null when the selection is cleared, and that is allowed.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Loads the selected schema only if both legalSchemaIndexChange and legalReportLoading are
        /// true. Whatever happens, it then sets legalReportLoading back to true and
        /// legalSchemaIndexChange to false, so each grant covers a single load.
        /// </summary>
        private void loadSchema()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(loadSchema));
                return;
            }
            if (this.legalSchemaIndexChange && this.legalReportLoading)
            {
                ReportSchema schema = this.getSelectedSchema();
                if (schema != null)
                {
                    // The preview exporter is aborted and every running preview worker receives
                    // CancelAsync, so a stale build's completion skips building its grid.
                    if (this.reportWorkerList != null && this.previewExporter != null && this.reportWorkerList.Count > 0)
                    {
                        this.previewExporter.abortExport();
                        foreach (BackgroundWorker previewWorker in reportWorkerList)
                        {
                            previewWorker.CancelAsync();
                        }
                    }

                    this.loadSchema(schema);
                    // Remembered for silent rebuilds and for column ordering.
                    this.currentSelectedSchema = schema;
                }
            }
            this.legalReportLoading = true;
            this.legalSchemaIndexChange = false;
        }

        /// <summary>
        /// Applies a schema to the trees and rebuilds the preview. The Default schema is assembled
        /// from the default dictionaries and hides the Save link. Any other schema uses its own
        /// lists, padded with hidden default columns, and sets the options panel by its lock state.
        /// Either way, the schema ends up marked unchanged.
        /// </summary>
        private void loadSchema(ReportSchema currSchema)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<ReportSchema>(loadSchema), currSchema);
                return;
            }
            if (currSchema != null)
            {
                // Set before the trees change, so the tree handlers do not reload the grid for
                // every node; loadReport clears it.
                this.loadingSchema = true;

                List<ReportColumn> columnStateInfo = new List<ReportColumn>();
                Dictionary<string, UserSelectedFilter> filters = new Dictionary<string, UserSelectedFilter>();
                Dictionary<string, UserSelectedFilter> processes = new Dictionary<string, UserSelectedFilter>();

                if (currSchema.Key.Equals(defaultSchemaName))
                {
                    List<ReportColumn> defaultColumns = new List<ReportColumn>();
                    // Column entries are copied into new ReportColumn objects, while filter and
                    // process entries stay the same UserSelectedFilter objects as in the default
                    // dictionaries.
                    this.defaultColumnSchemaDictionary.TryGetValue(currSchema.Format, out defaultColumns);
                    foreach (ReportColumn colInfo in defaultColumns)
                    {
                        columnStateInfo.Add(new ReportColumn(colInfo.getCollectionKey(), colInfo.FieldName, colInfo.HeaderText, colInfo.IsVisible));
                    }
                    Dictionary<string, UserSelectedFilter> filterInfo = new Dictionary<string, UserSelectedFilter>();
                    this.defaultFiltersDictionary.TryGetValue(currSchema.Format, out filterInfo);
                    foreach (KeyValuePair<string, UserSelectedFilter> filterEle in filterInfo)
                    {
                        filters.Add(filterEle.Key, filterEle.Value);
                    }
                    Dictionary<string, UserSelectedFilter> processInfo = new Dictionary<string, UserSelectedFilter>();
                    this.defaultProcessesDictionary.TryGetValue(currSchema.Format, out processInfo);
                    foreach (KeyValuePair<string, UserSelectedFilter> processEle in processInfo)
                    {
                        processes.Add(processEle.Key, processEle.Value);
                    }

                    // The Default schema cannot be saved in place, so its Save link is hidden;
                    // Save As stays available.
                    this.saveSchemaLink.Visible = false;
                }
                else
                {
                    // These are the schema's own lists, so the padding below inserts the absent
                    // default columns into the schema object itself.
                    columnStateInfo = currSchema.Columns;
                    filters = currSchema.Filters;
                    processes = currSchema.Processes;

                    this.syncWithDefaultSchema(ref columnStateInfo, currSchema.Format);
                    // The layout follows the lock state, and the editable layout also marks the
                    // schema unchanged.
                    this.updateSchemaPanel(currSchema);
                }

                // Columns are applied first, then filters and processes, so the preview rebuild
                // below sees the complete new state.
                this.updateColumnSelectionTree(ref columnStateInfo);
                this.updateFilterTreeWithSchema(filters, processes);
                // The old grid is released here, so the rebuild always creates a new view.
                if (this.reportView != null)
                {
                    this.reportView.clear();
                    this.reportView = null;
                }
                // Starts the preview for the new state; outside Normal mode, loadReport does
                // nothing.
                this.reloadReportDataGrid();
                // Tree events raised while the schema was applied set the changed flag, and this
                // call clears it again.
                this.setSchemaChanged(false);
            }
        }

        /// <summary>
        /// Locked schemas get the options layout without touching the Save link, while editable
        /// ones show Save, disabled until an edit.
        /// </summary>
        private void updateSchemaPanel(ReportSchema currSchema)
        {
            if (currSchema.Locked)
            {
                this.setLockSchemaPanel();
            }
            else
            {
                this.setEditableSchemaPanel();
            }
        }

        // when loading a schema we need to make sure that this schema contains all the columns in the default one
        // if it doesnt then we need to append the off columns and make their visibility false
        private void syncWithDefaultSchema(ref List<ReportColumn> userSchema, ReportFormat format)
        {
            // Example: default columns A, B, C and a user list A, C. A is found; B is absent, so
            // it is inserted hidden at index 1, giving A, B, C; C is found. Columns match by field
            // name only, and a format without defaults leaves the list unchanged.
            List<ReportColumn> defaultSchema;
            if (this.defaultColumnSchemaDictionary.TryGetValue(format, out defaultSchema))
            {
                for (int i = 0; i < defaultSchema.Count; i++)
                {
                    bool userSchemaContainsCurrentDefaultColumn = false;
                    ReportColumn currDefaultCol = defaultSchema[i];
                    for (int j = 0; j < userSchema.Count; j++)
                    {
                        ReportColumn currUserCol = userSchema[j];
                        if (currDefaultCol.FieldName.Equals(currUserCol.FieldName))
                        {
                            userSchemaContainsCurrentDefaultColumn = true;
                            break;
                        }
                    }
                    if (!userSchemaContainsCurrentDefaultColumn)
                    {
                        userSchema.Insert(i, new ReportColumn(defaultSchema[i].getCollectionKey(), defaultSchema[i].FieldName, defaultSchema[i].HeaderText, false));
                    }
                }
            }
        }

        /// <summary>
        /// The current selection becomes the removal target, and removeSchema performs the checks.
        /// </summary>
        private void removeSchemaMenu_Click(Object sender, EventArgs e)
        {
            this.toBeDeletedSchema = this.getSelectedSchema();
            this.removeSchema();
        }

        /// <summary>
        /// Deletes the target schema's file unless the schema is locked or null; in those cases a
        /// permission message appears. activeReport is set first, so that when the watcher sees the
        /// deletion it selects a neighbour or the rename target. A failed delete shows a message
        /// and leaves the tree unchanged.
        /// </summary>
        private void removeSchema()
        {
            if (this.toBeDeletedSchema != null && !toBeDeletedSchema.Locked)
            {
                this.activeReport = true;
                if (!ReportSchemaHandler.tryToDeleteSchema(toBeDeletedSchema.Destination)) // if it is currently being used by another process
                {
                    TelvotroErrorMessageBox errMsg = new TelvotroErrorMessageBox(this.schemaDeletionFailedMsg, "Permission denied", this.info.AppIcon);
                    errMsg.ShowDialog();                    
                    errMsg.Dispose();
                }
            }
            else
            {
                TelvotroErrorMessageBox errMsg = new TelvotroErrorMessageBox(this.protectedSchemaChangeMsg, "Permission denied", this.info.AppIcon);
                errMsg.ShowDialog();
                errMsg.Dispose();
            }
        }

        /// <summary>
        /// Returns the schema one position above the selection in its group, or null for the first
        /// node or when nothing is selected. Example: the fourth pivot schema, at index 3, yields
        /// the node at index 2 of the pivot group.
        /// </summary>
        private ReportSchema getSchemaAboveSelectedSchema()
        {
            if (schemaTree.SelectedNode != null && schemaTree.SelectedNode.Index > 0)
            {
                ReportSchemaNode node = (ReportSchemaNode)schemaTree.Nodes[schemaTree.SelectedNode.Parent.Index].Nodes[schemaTree.SelectedNode.Index - 1];
                return node.Schema;
            }
            return null;
        }

        /// <summary>
        /// Returns a schema's position within its format group, or -1. parentNodeIndex becomes 0
        /// for normal and 1 for pivot, but the pivot group counts only when it has nodes; otherwise
        /// parentNodeIndex keeps its incoming value. Matching uses Key, or FileName when
        /// useSchemaFileName is true.
        /// </summary>
        private int getSelectedSchemaIndex(string schemaKey, ReportFormat format, ref int parentNodeIndex, bool useSchemaFileName = false)
        {
            RadTreeNode targetGroupNode = null;
            if(format == ReportFormat.Normal)
            {
                targetGroupNode = this.normalReportNode;
                // The normal group is always used for the normal format, even when it is empty.
                parentNodeIndex = 0;
            }
            else if(format == ReportFormat.PivotReport && runPivotReportNode.Nodes.Count > 0)
            {
                targetGroupNode = this.runPivotReportNode;
                parentNodeIndex = 1;
            }

            if (targetGroupNode != null)
            {

                // Every child of a group is a ReportSchemaNode, so the typed foreach cast holds.
                foreach (ReportSchemaNode node in targetGroupNode.Nodes)
                {
                    if (useSchemaFileName)
                    {
                        if (node.Schema.FileName.Equals(schemaKey))
                        {
                            return node.Index;
                        }
                    }
                    else
                    {
                        if (node.Key.Equals(schemaKey))
                        {
                            return node.Index;
                        }
                    }                    
                }
                
            }
            return -1;
        }

        /// <summary>
        /// Returns the selected node's text, which is the schema label, or null when nothing is
        /// selected. From another thread it blocks on Invoke until the UI thread answers, and any
        /// exception is logged and null returned.
        /// </summary>
        private string getSelectedSchemaName()
        {
            string name = null;
            try
            {
                if (this.InvokeRequired)
                {
                    schemaNameDelegate del = new schemaNameDelegate(this.getSelectedSchemaName);
                    return this.Invoke(del) as string;
                }
                else
                {
                    if (this.schemaTree != null && this.schemaTree.SelectedNode != null)
                    {
                        name = this.schemaTree.SelectedNode.Text;
                    }
                    return name;
                }
            }
            catch (Exception err)
            {
                MessageLoggerNS.MessageLogger.getInstance().logLine("Schema name selection: " + err.Message.ToString(), MessageLoggerNS.ErrorLevel.ERROR, MessageLoggerNS.MessageType.BUG, err);
                Console.WriteLine(err.Message.ToString());
                return name;
            }
        }

        /// <summary>
        /// Returns the selected schema. When the selection is a group node or empty, a new locked
        /// Default schema in the normal format is returned instead, so callers see null only after
        /// a caught exception. Off the UI thread the call blocks on Invoke, as it does when the
        /// preview worker asks for the format.
        /// </summary>
        private ReportSchema getSelectedSchema()
        {
            ReportSchema schema = null;
            try
            {
                if (this.InvokeRequired)
                {
                    schemaDelegate del = new schemaDelegate(this.getSelectedSchema);
                    return this.Invoke(del) as ReportSchema;
                }
                else
                {
                    if (this.schemaTree != null && this.schemaTree.SelectedNode != null && this.schemaTree.SelectedNode is ReportSchemaNode)
                    {
                        schema = ((ReportSchemaNode)this.schemaTree.SelectedNode).Schema;
                    }
                    else
                    {
                        // This fallback object is not part of the tree; it is built fresh on each
                        // call.
                        schema = new ReportSchema(defaultSchemaName, defaultSchemaName, true, ReportFormat.Normal);
                    }
                    return schema;
                }
            }
            catch (Exception err)
            {
                MessageLoggerNS.MessageLogger.getInstance().logLine("Schema selection: " + err.Message.ToString(), MessageLoggerNS.ErrorLevel.ERROR, MessageLoggerNS.MessageType.BUG, err);
                Console.WriteLine(err.Message.ToString());
                return schema;
            }
        }

        /// <summary>
        /// Selects the node whose schema key equals the given one, within the group of its format;
        /// with no match, the selection stays as it was. Selecting fires the usual selection
        /// events.
        /// </summary>
        private void setSelectedSchema(ReportSchema schema)
        {
            RadTreeNode targetGroupNode = null;
            if (schema.Format == ReportFormat.Normal)
            {
                targetGroupNode = this.normalReportNode;
            }
            else if (schema.Format == ReportFormat.PivotReport)
            {
                targetGroupNode = this.runPivotReportNode;
            }
            if (targetGroupNode != null)
            {
                foreach (ReportSchemaNode schemaNode in targetGroupNode.Nodes)
                {
                    // Keys compare with ==, an ordinal string comparison.
                    if (schemaNode.Schema.Key == schema.Key)
                    {
                        this.schemaTree.SelectedNode = schemaNode;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the Save link with the name box; OK or Enter then saves a copy.
        /// </summary>
        private void saveSchemaAsLink_Click(object sender, EventArgs e)
        {
            this.loadNewSchemaTextBox();
        }

        /// <summary>
        /// Unlocking saves the current tree state under the same key with the lock off, then
        /// reselects and refreshes silently, so nothing reloads. The Default schema is refused with
        /// the permission message.
        /// </summary>
        private void schemaUnLockMenu_Click(object sender, EventArgs e)
        {
            ReportSchema schema = this.getSelectedSchema();
            // Compares against the Default schema's display name, the same value as
            // defaultSchemaName.
            if (schema != null && schema.Key != EnumPropertyDisplayName.GetDisplayName(ReportSchemaType.Default))
            {
                this.activeReport = true;
                this.saveSchema(schema, false, false);
                // Reselecting by key keeps the same schema highlighted, and legalSchemaIndexChange
                // set to false stops that selection from loading.
                this.setSelectedSchema(schema);
                this.legalSchemaIndexChange = false;
                this.loadSchemaTreeSilently();
                this.updateSchemaPanel(schema);
                // Set directly rather than through setSchemaChanged; updateSchemaPanel has just
                // disabled the Save link through setEditableSchemaPanel.
                this.schemaChanged = false;
            }
            else
            {
                TelvotroErrorMessageBox errMsg = new TelvotroErrorMessageBox(this.protectedSchemaChangeMsg, "Permission denied", this.info.AppIcon);
                errMsg.ShowDialog();
                errMsg.Dispose();
            }
        }

        /// <summary>
        /// Locking saves the current tree state under the same key with the lock on and refreshes
        /// silently; the options panel then shows the locked layout.
        /// </summary>
        private void schemaLockMenu_Click(object sender, EventArgs e)
        {
            ReportSchema schema = this.getSelectedSchema();
            if (schema != null)
            {
                this.activeReport = true;
                // The last argument is the new lock state.
                this.saveSchema(schema, false, true);
                this.setSelectedSchema(schema);
                this.legalSchemaIndexChange = false;
                this.loadSchemaTreeSilently();
                this.updateSchemaPanel(schema);
                this.setSchemaChanged(false);
            }
        }

        /// <summary>
        /// Saves the selected schema in place, if trySaveSchema permits it.
        /// </summary>
        private void saveSchemaLink_Click(object sender, EventArgs e)
        {
            ReportSchema schema = this.getSelectedSchema();
            this.trySaveSchema(schema);
        }

        /// <summary>
        /// The extension check is case-sensitive, so only ".rs" exactly is accepted. Importing over
        /// an existing key of the same format needs confirmation. The content is written into the
        /// schema folder under key, format addition and extension, and then that schema is
        /// selected and loaded.
        /// </summary>
        private void importSchemaLink_Click(object sender, EventArgs e)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog openFileDialog1 = System.Windows.Forms.SmartFileDialog.getOpenFileDialog("ImportReportSchema");
                openFileDialog1.Filter = "Report Schema (*.rs)|*.rs";
                if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK && System.IO.Path.GetExtension(openFileDialog1.FileName).Equals(".rs"))
                {
                    ReportSchema schema = ReportSchemaHandler.getSchema(openFileDialog1.FileName, false);
                    bool schemaNameAlreadyExists = false;
                    if (schema != null)
                    {
                        // Only the same key in the same format counts as existing.
                        schemaNameAlreadyExists = checkSchemaNameExists(schema);
                        // Stored so that the overwrite prompt can quote the name and the watcher's
                        // creation handler selects the imported schema.
                        this.newSchemaName = schema.Key;
                        if (!schemaNameAlreadyExists || allowRenamingOfExistingSchema())
                        {
                            // Unlike the menu import, this copies the file's own content into the
                            // schema directory instead of saving the panel's current state.
                            string[] content = ReportSchemaHandler.readSchema(openFileDialog1.FileName).ToArray();
                            // The file name joins key, format addition and extension, the same
                            // name exportReportSchema reads from.
                            string[] nameAndExt = new string[] { schema.Key, ReportSchemaHandler.getSchemaFileNameAddition(schema.Format), ReportSchemaHandler.getSchemaFileExtension() };
                            SchemaSerializer.serializeSchema(content, Path.Combine(info.SchemaDirPath, string.Concat(nameAndExt)));
                            // The selection loads the schema without waiting for the watcher's
                            // thread to allow the change.
                            this.legalSchemaIndexChange = true;
                            this.loadSchemaTree(schema.Key, schema.Format);
                        }
                    }
                }
                openFileDialog1.Dispose();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// True when a schema with the same key exists in the group of the same format; the same
        /// key in the other format does not count.
        /// </summary>
        private bool checkSchemaNameExists(ReportSchema schema)
        {
            RadTreeNode targetGroupNode = null;
            if(schema.Format == ReportFormat.PivotReport)
            {
                targetGroupNode = this.runPivotReportNode;
            }
            else if(schema.Format == ReportFormat.Normal)
            {
                targetGroupNode = this.normalReportNode;
            }
            if (targetGroupNode != null)
            {
                foreach (RadTreeNode node in targetGroupNode.Nodes)
                {
                    if (node is ReportSchemaNode && ((ReportSchemaNode)node).Schema.Key.Equals(schema.Key) && ((ReportSchemaNode)node).Schema.Format == schema.Format)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Suggests the selected schema's key as the file name; exportReportSchema does the copy
        /// and refuses the Default schema.
        /// </summary>
        private void exportSchemaLink_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog = System.Windows.Forms.SmartFileDialog.getSaveFileDialog("ExportReportSchema");
            saveFileDialog.Filter = "Report Schema (*.rs)|*.rs";
            saveFileDialog.FileName = this.getSelectedSchema().Key;
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                exportReportSchema(this.getSelectedSchema(), saveFileDialog.FileName);
            }
            saveFileDialog.Dispose();
        }

        /// <summary>
        /// Saves in place when the schema is unlocked, or even when locked for one specific
        /// SoftwareVersionType value; otherwise a permission message appears. It returns true in
        /// both cases.
        /// </summary>
        private bool trySaveSchema(ReportSchema currSchema)
        {
            if (currSchema != null && (currSchema.Locked == false || (info.Version == SoftwareVersionType.SharePeptide)))
            {
                // activeReport makes the watcher's change handler move the selection to the
                // written schema without a reload.
                this.activeReport = true;
                this.setEditableSchemaPanel();
                // The lock flag is passed on unchanged.
                saveSchema(currSchema, false, currSchema.Locked);                
            }
            else
            {
                TelvotroErrorMessageBox errMsg = new TelvotroErrorMessageBox(this.protectedSchemaChangeMsg, "Permission denied", this.info.AppIcon);
                errMsg.ShowDialog();
                errMsg.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Asks whether to overwrite the schema named in newSchemaName, with the containing form as
        /// owner; only Yes allows it.
        /// </summary>
        private bool allowRenamingOfExistingSchema()
        {
            Form mainForm = this.FindForm();
            DialogResult diag = RadMessageBox.Show(mainForm, "Do you want to overwrite the existing schema: '" + this.newSchemaName + "'?", "Overwrite Schema", MessageBoxButtons.YesNo, RadMessageIcon.Question);
            return diag == System.Windows.Forms.DialogResult.Yes;
        }

        /// <summary>
        /// Saves the current tree state as a schema named in the text box, in the selected schema's
        /// format. Empty names and names of locked schemas of that format are refused, and an
        /// existing name needs confirmation. The watcher then sees the file and selects it, because
        /// newSchemaName and activeReport are set.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            // The name comes straight from the text box, spaces included.
            newSchemaName = newSchemaTextBox.Text;
            if (this.schemaTree.SelectedNode is ReportSchemaNode)
            {
                ReportFormat format = ((ReportSchemaNode)this.schemaTree.SelectedNode).Schema.Format;
                // Example: with a locked normal schema QC, typing QC while a normal schema is
                // selected is refused. Typing QC while a pivot schema is selected is allowed
                // unless the pivot group also holds a locked QC.
                if (!isLockedForEdit(newSchemaName, format) && !newSchemaName.Equals(""))
                {
                    bool saveAllowed = true;
                    int parentNodeIndex = 0;
                    // Returns -1 when no schema of that format has this key.
                    int selectedSchemaIndex = this.getSelectedSchemaIndex(newSchemaName, format, ref parentNodeIndex);
                    if(selectedSchemaIndex >= 0)
                    {
                        saveAllowed = allowRenamingOfExistingSchema(); 
                    }
                    if (saveAllowed)
                    {
                        this.activeReport = true;
                        // Shows the editable layout, which replaces the name box.
                        this.setEditableSchemaPanel();
                        ReportSchema newSchema = null;
                        // When the name matches a schema after the first of its group, that schema
                        // object is saved over; otherwise a new unlocked schema object with this
                        // name is created.
                        if (selectedSchemaIndex > 0)
                        {
                            newSchema = ((ReportSchemaNode)this.schemaTree.Nodes[parentNodeIndex].Nodes[selectedSchemaIndex]).Schema;
                            this.saveSchema(newSchema, true, false);
                        }
                        else
                        {
                            ReportSchema oldSchema = getSelectedSchema();
                            newSchema = new ReportSchema(newSchemaName, newSchemaName, false, oldSchema.Format);
                            this.saveSchema(newSchema, true, false);
                        }
                        // Selecting the schema fires the usual selection events, and the watcher
                        // also reacts to the new file.
                        this.setSelectedSchema(newSchema);                        
                    }
                }
                else
                {
                    TelvotroErrorMessageBox errMsg = new TelvotroErrorMessageBox(this.protectedSchemaChangeMsg, "Permission denied", this.info.AppIcon);
                    errMsg.ShowDialog();
                    errMsg.Dispose();
                }
            }
        }
        
        /// <summary>
        /// Collects the keys of the locked schemas of the given format, plus the DatabaseSchema
        /// enum name, and tests the given name by exact, case-sensitive match.
        /// </summary>
        public bool isLockedForEdit(String schemaName, ReportFormat format)
        {
            
            HashSet<string> lockedSchemas = new HashSet<string>();
            // The DatabaseSchema name is always reserved; it is also the file name the database
            // export reads.
            lockedSchemas.Add(ReportSchemaType.DatabaseSchema.ToString());
            foreach (RadTreeNode node1 in this.schemaTree.Nodes)
            {
                foreach (ReportSchemaNode node2 in node1.Nodes)
                {
                    ReportSchema schema = node2.Schema;
                    if (schema != null && schema.Locked && schema.Format == format)
                    {
                        lockedSchemas.Add(schema.Key);
                    }
                }
            }
            return lockedSchemas.Contains(schemaName);
        }

        /// <summary>
        /// Collects the current column, filter, initializer and process state and writes it to the
        /// schema directory under the schema's key, format and lock flag. When a grid exists, the
        /// tree's column list passes through the grid view so its column state can be included.
        /// Nothing is written when the column list is empty.
        /// </summary>
        public void saveSchema(ReportSchema currSchema, bool reloadSchemaTree, bool locked)
        {
            List<ReportColumn> columnStateInfo;
            if (this.reportView != null)
            {
                // Without pivot ids, getChangedColumnStateInfo yields one entry per column leaf of
                // the tree.
                List<ReportColumn> columnState = this.getChangedColumnStateInfo(columnSelectionTree.Nodes.ToList());
                columnStateInfo = this.reportView.getColumnStateInfo(columnState);
            }
            else
            {
                columnStateInfo = this.getChangedColumnStateInfo(columnSelectionTree.Nodes.ToList());
            }
            // Filters and initializers are collected recursively, processes only from one level
            // below the roots.
            List<FilterNode> filters = this.getFilterNodes(this.rowFilterTree.Nodes.ToList());
            List<InitializerNode> initializers = this.getInitializerNodes(this.rowFilterTree.Nodes.ToList());
            List<ProcessNode> processes = this.getProcessNodes();

            if (columnStateInfo != null && columnStateInfo.Count > 0)
            {
                // The path passed is the directory plus the key; ReportSchema.saveSchema receives
                // the format and the lock flag separately.
                string filePath = Path.Combine(info.SchemaDirPath, currSchema.Key);
                currSchema.saveSchema(currSchema.Key, columnStateInfo, filters, initializers, processes, filePath, currSchema.Format, locked);
            }
        }

        /// <summary>
        /// These three accessors return the live nodes of the filter tree, not copies.
        /// </summary>
        public List<FilterNode> getSimpleFilters()
        {
            return this.getFilterNodes(this.rowFilterTree.Nodes.ToList());
        }

        public List<InitializerNode> getSimpleInitializers()
        {
            return this.getInitializerNodes(this.rowFilterTree.Nodes.ToList());
        }

        public List<ProcessNode> getAdvancedFilters()
        {
            return this.getProcessNodes();
        }
        #endregion

        #region Schema panel - new schema textbox
        private void schemaOptionsPanel_Resize(object sender, EventArgs e)
        {
            if (this.IsLoaded && this.schemaOptionsPanel.Controls.Count > 4)
            {
                this.loadNewSchemaTextBox();
            }
        }
        
        /// <summary>
        /// Shows the name box in place of the Save link. Example with a client height of 180 and a
        /// link height of 20: Save As sits at (180 - 20) / 16 = 10 by integer division and the box
        /// at 40; with the box height of 40, Import sits at 90 and Export at 120.
        /// </summary>
        private void loadNewSchemaTextBox()
        {            
            this.schemaOptionsPanel.Controls.Clear();
            this.schemaOptionsPanel.Controls.Add(this.saveSchemaAsLink);
            RadPanel inputBoxPanel = this.buildInputBoxPanel();
            this.schemaOptionsPanel.Controls.Add(inputBoxPanel);
            this.schemaOptionsPanel.Controls.Add(this.importSchemaLink);
            this.schemaOptionsPanel.Controls.Add(this.exportSchemaLink);

            this.schemaOptionsPanel.Padding = new Padding(2, 2, 2, 2);
            int leftOffset = 5;
            this.saveSchemaAsLink.Left = leftOffset;
            this.saveSchemaLink.Left = leftOffset;
            this.importSchemaLink.Left = leftOffset;
            this.exportSchemaLink.Left = leftOffset;
            this.saveSchemaAsLink.Top = (this.schemaOptionsPanel.ClientSize.Height - this.saveSchemaAsLink.Height) / 16;
            inputBoxPanel.Top = this.saveSchemaAsLink.Top + this.saveSchemaAsLink.Height + 10;
            inputBoxPanel.Left = this.saveSchemaAsLink.Left;
            // The box is 20 pixels narrower than the options panel.
            inputBoxPanel.Width = schemaOptionsPanel.Width - 20;
            this.importSchemaLink.Top = inputBoxPanel.Top + inputBoxPanel.Height + 10;
            this.exportSchemaLink.Top = inputBoxPanel.Top + inputBoxPanel.Height + 40;
        }

        /// <summary>
        /// Builds a new OK and Cancel pair on every call, while the shared text box is reset to New
        /// Schema with a 35-character limit.
        /// </summary>
        private RadPanel buildInputBoxPanel()
        {
            BorderlessPanel inputPanel = new BorderlessPanel();
            inputPanel.Padding = new Padding(1);
            LinkLabelTemplate okLabel = new LinkLabelTemplate("OK");
            LinkLabelTemplate cancelLabel = new LinkLabelTemplate("Cancel");

            okLabel.Click -= new System.EventHandler(this.okButton_Click);
            okLabel.Click += new System.EventHandler(this.okButton_Click);
            cancelLabel.Click -= new System.EventHandler(this.cancelButton_Click);
            cancelLabel.Click += new System.EventHandler(this.cancelButton_Click);

            inputPanel.Height = 40;
            okLabel.Width = 23;
            this.newSchemaTextBox.Text = "New Schema";
            this.newSchemaTextBox.Dock = DockStyle.Fill;
            this.newSchemaTextBox.MaxLength = 35;
            this.newSchemaTextBox.KeyDown -= new KeyEventHandler(this.input_KeyDown);
            this.newSchemaTextBox.KeyDown += new KeyEventHandler(this.input_KeyDown);

            BorderlessPanel buttonPanel = new BorderlessPanel();
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Height = 20;

            okLabel.Dock = DockStyle.Right;
            okLabel.AutoSize = false;
            okLabel.TextAlign = ContentAlignment.MiddleRight;
            cancelLabel.AutoSize = false;
            cancelLabel.TextAlign = ContentAlignment.MiddleLeft;
            cancelLabel.Dock = DockStyle.Left;
            buttonPanel.Controls.Add(okLabel);
            buttonPanel.Controls.Add(cancelLabel);

            inputPanel.Controls.Add(this.newSchemaTextBox);
            inputPanel.Controls.Add(buttonPanel);
            return inputPanel;
        }

        /// <summary>
        /// Enter confirms the name box and Escape cancels it.
        /// </summary>
        private void input_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.okButton_Click(null, null);
            }
            else if (e.KeyCode == Keys.Escape)
            {
                this.cancelButton_Click(null, null);
            }
        }

        /// <summary>
        /// Closes the name box and restores the options layout for the selected schema's lock
        /// state.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            ReportSchema curSchema = this.getSelectedSchema();
            if (curSchema != null && !curSchema.Locked)
            {
                this.setEditableSchemaPanel();
            }
            else
            {
                this.setLockSchemaPanel();
            }
        }
        #endregion

        #region Columns and Filters
        /// <summary>
        /// Runs once per panel. For each format it collects the root object's column node tree for
        /// this version, stores it for the column tree, and derives the default column list from
        /// the nodes' check states.
        /// </summary>
        private void initializeDefaultColumns(List<ReportFormat> formatList)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<List<ReportFormat>>(initializeDefaultColumns), formatList);
                return;
            }
            if (!this.columnSelectionTreeLoaded)
            {
                foreach (ReportFormat format in formatList)
                {
                    // The version is passed as an int.
                    List<AbstractReportableContainerNode> deserializedColumns = ReportAttributeCollector.getReportableColumns(rootObject, (int)info.Version, format);
                    this.columnDictionary[format] = deserializedColumns;
                    List<ReportColumn> defaultSchema = this.getChangedColumnStateInfo(deserializedColumns.ToList<RadTreeNode>());
                    this.defaultColumnSchemaDictionary[format] = defaultSchema;
                }
                this.columnSelectionTreeLoaded = true;
            }
        }

        /// <summary>
        /// Runs once per panel. For each format it collects the filter groups, stores them for the
        /// filter tree, and records each filter's check state, type and parameters keyed by
        /// reportable id.
        /// </summary>
        private void initializeDefaultFilters(List<ReportFormat> formatList)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<List<ReportFormat>>(this.initializeDefaultFilters), formatList);
                return;
            }
            if (!this.defaultFiltersInitialized)
            {
                foreach (ReportFormat format in formatList)
                {
                    // Filters depend on version, format, the autocomplete initializer map and the
                    // workflow.
                    List<FilterGroupNode> filterList = ReportAttributeCollector.getReportableFilters(rootObject, (int)info.Version, format, info.AutoCompleteListFilterInitializerMap, info.Workflow);
                    this.filtersDictionary[format] = filterList;
                    List<FilterNode> defaultFiltersList = this.getFilterNodes(filterList.ToList<RadTreeNode>());
                    Dictionary<string, UserSelectedFilter> filterSchemaDictionary = new Dictionary<string, UserSelectedFilter>();
                    foreach (FilterNode node in defaultFiltersList) // create a list of UserSelectedFilter objects from the retrieved default schemas and later use those objects to populate the filter tree
                    {
                        List<object> parameters = new List<object>();
                        foreach (ParameterNode paramNode in node.Nodes)
                        {
                            // WHERE_IN values are stored as string arrays taken from the
                            // parameter's set. A null set adds nothing, so such a filter can end
                            // up with fewer parameters than parameter nodes.
                            if (node.FilterType == FilterType.WHERE_IN)
                            {
                                if (paramNode.ParameterValue != null)//check if param has values
                                {
                                    var paramValueArray = ((HashSet<string>)paramNode.ParameterValue).ToArray();
                                    parameters.Add(paramValueArray);
                                }
                            }
                            else
                            {
                                parameters.Add(paramNode.ParameterValue);
                            }
                        }
                        UserSelectedFilter fil = new UserSelectedFilter(node.FilterMeta, node.Checked, node.FilterType);
                        fil.Parameters = parameters;

                        // The indexer is used, so a repeated reportable id keeps the later filter.
                        filterSchemaDictionary[node.FilterMeta.getReportableId()] = fil;
                    }

                    this.defaultFiltersDictionary[format] = filterSchemaDictionary;
                }
                this.defaultFiltersInitialized = true;
            }
        }

        /// <summary>
        /// Runs once per panel, recording each pipeline process with its check state and parameters
        /// under its reportable id. The list is collected again for each format, both formats get
        /// the same entries, and all are stored as WHERE_MISC.
        /// </summary>
        private void initializeDefaultProcesses(List<ReportFormat> formatList)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<List<ReportFormat>>(initializeDefaultProcesses), formatList);
                return;
            }
            if (!this.defaultProcessesSet)
            {
                foreach (ReportFormat format in formatList)
                {
                    // The process list does not depend on the format.
                    List<ProcessNode> processList = ReportAttributeCollector.getReportableProcesses(this.advancedFilterPipeline);
                    Dictionary<string, UserSelectedFilter> filterSchemaDictionary = new Dictionary<string, UserSelectedFilter>();
                    foreach (ProcessNode node in processList) // create a list of UserSelectedFilter objects from the retrieved default schemas and later use those objects to populate the filter tree
                    {
                        List<object> parameters = new List<object>();
                        foreach (ParameterNode paramNode in node.Nodes)//iterate through node's paramNodes
                        {
                            parameters.Add(paramNode.ParameterValue);
                        }

                        UserSelectedFilter fil = new UserSelectedFilter(node.Meta, node.Checked, FilterType.WHERE_MISC);
                        fil.Parameters = parameters;

                        filterSchemaDictionary.Add(node.Meta.getReportableId(), fil);
                    }

                    this.defaultProcessesDictionary[format] = filterSchemaDictionary;
                }
                this.defaultProcessesSet = true;
            }
        }

        /// <summary>
        /// Orders the given columns by the selected schema, keeping only those found there by
        /// collection key and field name. Example: schema order B, A and input A, B, C give B, A.
        /// Without an argument the schema's own list is returned; with no schema, an empty one or
        /// an exception, the input comes back unchanged.
        /// </summary>
        public List<ReportColumn> setUserSchemaOrderWithPivotColumns(List<ReportColumn> currentSelectedColumns = null)
        {
            if (currentSelectedSchema != null && currentSelectedSchema.Columns.Count > 0)
            {
                try
                {
                    List<ReportColumn> tempSelection = new List<ReportColumn>();
                    foreach (ReportColumn needed in currentSelectedSchema.Columns)
                    {
                        if (currentSelectedColumns != null)
                        {
                            foreach (ReportColumn toBeUsed in currentSelectedColumns)
                            {
                                // Both collection key and field name must match, so a schema
                                // column absent from the input is dropped.
                                if (toBeUsed.getCollectionKey().Equals(needed.getCollectionKey()) && toBeUsed.FieldName == needed.FieldName)
                                {
                                    tempSelection.Add(toBeUsed);
                                }
                            }
                        }
                        else
                        {
                            tempSelection.Add(needed);
                        }
                    }
                    return tempSelection;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message.ToString());
                    return currentSelectedColumns;
                }
            }
            else
            {
                return currentSelectedColumns;
            }
        }

        /*
         * the default schema does not have column names for reportables in pivot table.
         * this method is called to append schema column names to those default pivot columns
         */
        private List<ReportColumn> getChangedColumnStateInfo(List<RadTreeNode> nodeList, List<string> pivotIds= null, Type pivotType = null)
        {
            // Only ReportableColumnNode leaves produce columns, and inner nodes are descended
            // into. With pivot ids, a Concrete column is repeated once per id. For example, ids
            // R1 and R2 and a column named Area give R1.Area and R2.Area, with headers prefixed
            // the same way.
            List<ReportColumn> columnStateInfo = new List<ReportColumn>();
            foreach (RadTreeNode currNode in nodeList)
            {
                // Any node with children counts as a container, whatever its type, and the pivot
                // ids are passed down to its children.
                if (currNode.Nodes.Count > 0)
                {
                    columnStateInfo.AddRange(getChangedColumnStateInfo(currNode.Nodes.ToList(), pivotIds));
                }
                else
                {
                    // Leaves that are not column nodes add nothing.
                    ReportableColumnNode column = currNode as ReportableColumnNode;
                    if (column != null)
                    {
                        //only add pivot columns if qunatitation with pivots is expected
                        if (pivotIds != null && pivotIds.Count > 0 && column.Meta.ValueType == ReportValueType.Concrete)
                        {
                            for (int r = 0; r < pivotIds.Count; r++)
                            {
                                ReportColumn reportColumn = new ReportColumn(column.ReportableCollectionName, pivotIds[r] + "." + column.ReportableName, pivotIds[r] + "." + column.Text, column.Checked);
                                reportColumn.ValueType = column.Meta.ValueType;
                                columnStateInfo.Add(reportColumn);
                            }
                        }
                        else
                        {
                            ReportColumn reportColumn = new ReportColumn(column.ReportableCollectionName, column.ReportableName, column.Text, column.Checked);
                            reportColumn.ValueType = column.Meta.ValueType;
                            columnStateInfo.Add(reportColumn);
                        }
                    }
                }
            }
            return columnStateInfo;
        }

        /// <summary>
        /// Counts the entries with IsVisible set; updateReportView shows the no-data panel when
        /// this is 0.
        /// </summary>
        private int getNumVisibleColumns(List<ReportColumn> columnStateInfo)
        {
            int activeCols = 0;
            foreach (ReportColumn colState in columnStateInfo)
            {
                if (colState.IsVisible)
                {
                    activeCols++;
                }
            }
            return activeCols;
        }
        #endregion

        #region Filter text change handler
        /// <summary>
        /// Fires before the search text changes: the first character of a search records the
        /// expansion states, and emptying the box restores them.
        /// </summary>
        private void columnSearchTextBox_TextChanging(object sender, Telerik.WinControls.TextChangingEventArgs e)
        {
            if (treeExpansionManager == null)
            {
                treeExpansionManager = new TreeExpansionStateManager(this.columnSelectionTree);
            }
            if (string.IsNullOrEmpty(e.OldValue))
            {
                //record tree expansion states
                treeExpansionManager.RecordExpansionState();
            }
            else if (string.IsNullOrEmpty(e.NewValue) && treeExpansionManager != null)
            {
                treeExpansionManager.RevertTreeExpansionState();
            }
        }

        /// <summary>
        /// Filters the column tree by the lower-cased text, with check changes blocked and drawing
        /// suspended while visibility changes.
        /// </summary>
        private void columnSearchTextBox_TextChanged(object sender, EventArgs e)
        {            
            this.columnSearchActive = true;    
            this.columnSelectionTree.BeginUpdate();
            this.applyFilterTextRecursive(this.columnSearchTextBox.Text.ToLower(), this.columnSelectionTree.Nodes);
            this.columnSelectionTree.EndUpdate();  
            this.columnSearchActive = false;
        }

        /// <summary>
        /// Returns whether any node in the list stays visible. A leaf is visible when its
        /// lower-cased text contains the filter or the filter is empty; a container is visible when
        /// any descendant is, and stays expanded while a filter is active. Example: with the filter
        /// area, a group holding Peak Area stays visible and expands, while a group without such a
        /// leaf is hidden.
        /// </summary>
        private bool applyFilterTextRecursive(string filterText, RadTreeNodeCollection nodeList)
        {
            bool containsNodeVisible = false;
            foreach (RadTreeNode node in nodeList)
            {
                if (node.Nodes.Count > 0)
                {
                    // A container's visibility is its children's result.
                    node.Visible = this.applyFilterTextRecursive(filterText, node.Nodes);
                    if (!containsNodeVisible)
                    {
                        containsNodeVisible = node.Visible;
                    }
                }
                else
                {
                    // The node text is lowered here and the caller lowers the filter, so matching
                    // ignores case.
                    node.Visible = node.Text.ToLower().Contains(filterText) || filterText.Equals("");
                    if (!containsNodeVisible)
                    {
                        containsNodeVisible = node.Visible;
                    }
                }
                if(node.Visible && node.Nodes.Count > 0 && !string.IsNullOrEmpty(filterText))
                {
                    node.Expand();
                }
            }
            return containsNodeVisible;
        }

        /// <summary>
        /// Unchecks every column, then finds each schema column's leaf by name or deprecated name,
        /// sets its header text, and checks it when visible. Schema columns without a leaf are
        /// skipped, and leaves absent from the schema stay unchecked.
        /// </summary>
        private void updateColumnSelectionTree(ref List<ReportColumn> columnNames)
        {
            columnSelectionTree.SelectedNode = null;
            foreach (RadTreeNode node in this.columnSelectionTree.CheckedNodes)
            {
                node.CheckState = ToggleState.Off;
            }
            
            for (int i = 0; i < columnNames.Count; i++)
            {
                string fieldName = columnNames[i].FieldName;
                var node = tryFindColumn(fieldName, columnSelectionTree.Nodes);
                if (node != null)
                {
                    // The schema's header text replaces the node text, so renamed headers come
                    // back with the schema.
                    node.Text = columnNames[i].HeaderText;
                    if (columnNames[i].IsVisible)
                    {
                        node.CheckState = ToggleState.On;
                    }
                    else
                    {
                        node.CheckState = ToggleState.Off;
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search returning the first column leaf whose reportable name or a deprecated
        /// name matches, or null.
        /// </summary>
        private ReportableColumnNode tryFindColumn(string columnName, RadTreeNodeCollection nodeList)
        {
            ReportableColumnNode foundNode = null;
            foreach (RadTreeNode node in nodeList)
            {
                if (node.Nodes.Count > 0)
                {
                    foundNode = tryFindColumn(columnName, node.Nodes);
                    if (foundNode != null)
                    {
                        break;
                    }
                }
                else
                {
                    ReportableColumnNode colNode = node as ReportableColumnNode;
                    if(colNode != null)
                    {
                        if (colNode.ReportableName.Equals(columnName) || colNode.findDeprecatedName(columnName))
                        {
                            return colNode;
                        }
                    }
                }

            }
            return foundNode;
        }
        #endregion //Filter text change handler
                
        #region Column selection
        /// <summary>
        /// Updates the grid after a column check or rename. The grid gets the new column list,
        /// repeated per pivot id of the preview. If the preview exporter's export depth differs
        /// from the new deepest checked class index plus one, the preview is rebuilt; otherwise the
        /// grid is pointed at the existing data.
        /// </summary>
        private void reloadColumns()
        {
            if (this.reportView != null)
            {
                // The preview exporter's pivot ids are passed so that pivot columns are repeated
                // per id.
                List<ReportColumn> columnStateInfo = this.getChangedColumnStateInfo(this.columnSelectionTree.Nodes.ToList(), this.previewExporter.getPivotIds());
                int numVisibleCols = getNumVisibleColumns(columnStateInfo);
                this.reportView.updateColumns(columnStateInfo);
                ReportableClass deepestReportableClass = null;
                int depth = -1;

                if (ReportableContainerNodeHandler.getDeepestActiveReportableAttributes(this.columnSelectionTree.Nodes, getSelectedSchema().Format, ref deepestReportableClass, ref depth))
                {
                    // Example: a preview reporting depth 2 and a deepest checked class now at
                    // index 2 gives 2 against 3, so the preview is rebuilt.
                    if (this.previewExporter != null && this.previewExporter.getExportDepth() != depth + 1)
                    {
                        this.reloadReportDataGrid();
                    }
                    else
                    {
                        this.updateReportView(deepestReportableClass, depth, numVisibleCols);
                    }
                }
            }
        }

        /// <summary>
        /// Blocks check changes while a search runs. Otherwise it records the one leaf whose coming
        /// change will trigger the reload, using the node's state before the change, where
        /// Indeterminate counts as checked.
        /// </summary>
        private void columnSelectionTree_NodeCheckedChanging(object sender, RadTreeViewCancelEventArgs e)
        {
            if (!this.columnSearchActive)
            {
                bool preChangeGroupNodeStatus = e.Node.CheckState == ToggleState.On || e.Node.CheckState == ToggleState.Indeterminate;// find the previous status before it was changed
                if (this.lastChangedColumnNode == null)// we are trying to find a node whose parent node is in the specified state. we can afford to find just one of the child nodes and only update the parent and all other children will be updated automatically
                {
                    this.lastChangedColumnNode = getLastCheckedColumn(e.Node, preChangeGroupNodeStatus);
                }
            }
            else
            {
                // Check changes are refused while the search filter runs.
                e.Cancel = true;
            }
        }
        
        /// <summary>
        /// Finds the last leaf, in depth-first order, whose checked state equals the group's state
        /// before the change; a leaf passed in is returned itself. Example: unchecking a checked
        /// group with leaves a and b returns b. Without a grid, or during a schema load, it returns
        /// null, so no reload is triggered.
        /// </summary>
        private RadTreeNode getLastCheckedColumn(RadTreeNode currNode, bool preChangeGroupNodeStatus)
        {
            RadTreeNode lastFoundNode = null;
            if (this.reportView != null && !this.loadingSchema && currNode != null)
            {           
                if (currNode.GetNodeCount(false) > 0)
                {
                    // here we need to have different level parents pass their check status to their children nodes
                    foreach (RadTreeNode childNode in currNode.Nodes)
                    {
                        // Subgroups in the matching state are searched recursively, and a later
                        // match replaces an earlier one.
                        if (childNode.Checked == preChangeGroupNodeStatus)
                        {
                            if (childNode.GetNodeCount(false) == 0)
                            {
                                lastFoundNode = childNode;
                            }
                            else
                            {
                                lastFoundNode = this.getLastCheckedColumn(childNode, preChangeGroupNodeStatus);
                            }
                        }
                    }
                }
                else if (currNode.GetNodeCount(false) == 0)
                {
                    return currNode;
                }
            }
            if (lastFoundNode != null)
            {
                return lastFoundNode;
            }
            return null;
        }

        /// <summary>
        /// Reloads the columns only when the changed node is the recorded leaf, then forgets that
        /// leaf, so a cascade reloads once. It always marks the schema changed; during a schema
        /// load, loadSchema's final setSchemaChanged(false) undoes that mark.
        /// </summary>
        private void columnSelectionTree_NodeCheckedChanged(object sender, RadTreeViewEventArgs e)
        {
            if (this.reportView != null && !this.loadingSchema)
            {
                RadTreeViewElement treeView = sender as RadTreeViewElement;
                if (treeView != null)
                {
                    RadTreeNode node = e.Node;
                    if (node != null && this.lastChangedColumnNode == node)
                    {
                        this.reloadColumns();
                        this.lastChangedColumnNode = null;
                    }
                }
            }
            this.setSchemaChanged(true);
        }
       
        /// <summary>
        /// Editing is switched off again after each rename, since a click switches it on, and the
        /// grid is reloaded to show the new header.
        /// </summary>
        private void columnSelectionTree_Edited(object sender, TreeNodeEditedEventArgs e)
        {
            RadTreeViewElement treeView = sender as RadTreeViewElement;
            if (treeView != null)
            {                
                columnSelectionTree.AllowEdit = false;
                this.reloadColumns();
            }
            this.setSchemaChanged(true);
        }

        private void columnSelectionTree_EditorInitialized(object sender, TreeNodeEditorInitializedEventArgs e)
        {
            e.Editor.Value = e.Node.Text;
        }

        /// <summary>
        /// A click on a column leaf starts renaming its header.
        /// </summary>
        private void columnSelectionTree_NodeMouseClick(object sender, RadTreeViewEventArgs e)
        {
            RadTreeNode selectedNode = columnSelectionTree.SelectedNode;
            if (selectedNode != null && selectedNode.Nodes.Count == 0)
            {
                columnSelectionTree.AllowEdit = true;
                selectedNode.BeginEdit();
            }
        }

        /// <summary>
        /// Removes characters that are not allowed in headers. Example: a;b,c becomes abc. A value
        /// that is empty to begin with is left as it is.
        /// </summary>
        private void columnSelectionTree_ValueValidating(object sender, TreeNodeValidatingEventArgs e)
        {
            if (e.NewValue != null && !string.IsNullOrEmpty(e.NewValue.ToString()))
            {
                string val = e.NewValue.ToString();
                List<char> restrictedChars = new List<char>() { ';', ',', ':', '\"', '\'', '\\', '<', '>', '&' };
                foreach (char c in restrictedChars)
                {
                    val = val.Replace(c.ToString(), string.Empty);
                }
                e.NewValue = val;
            }
        }
        #endregion //Column selection
        #region filter tree
        /// <summary>
        /// Acts only when the changed node is the selected one, so cascaded and programmatic check
        /// changes are ignored, such as those made while a schema is applied with the selection
        /// cleared. A process node's activation follows its check box, and the grid reloads unless
        /// a schema load is pending.
        /// </summary>
        private void rowFilterTree_NodeCheckedChanged(object sender, RadTreeViewEventArgs e)
        {
            RadTreeViewElement treeView = sender as RadTreeViewElement;
            if (treeView != null && treeView.SelectedNode == e.Node)
            {
                RadTreeNode currNode = e.Node;
                this.updateProcessStatus(currNode);
                if (!this.legalSchemaIndexChange)
                {
                    this.reloadReportDataGrid();
                }
                this.setSchemaChanged(true);
            }
        }

        private void updateProcessStatus(RadTreeNode currSelectedNode)
        {
            if (currSelectedNode is ProcessNode)
            {
                ProcessNode currProcessNode = (ProcessNode)currSelectedNode;
                // The process object's Active flag follows the node's check box.
                currProcessNode.Process.Active = currProcessNode.Checked;
            }
        }

        /// <summary>
        /// Shows the column roots of the format that have any descendant, sorted. The nodes are the
        /// stored instances, so earlier checks persist.
        /// </summary>
        private void loadColumnSelectionTree(ReportFormat format)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<ReportFormat>(loadColumnSelectionTree), format);
                return;
            }

            this.columnSelectionTree.BeginUpdate();
            this.columnSelectionTree.Nodes.Clear();
            List<AbstractReportableContainerNode> nodeList = new List<AbstractReportableContainerNode>();
            // A format with no stored columns leaves the tree empty.
            if(this.columnDictionary.TryGetValue(format, out nodeList))
            {             
                for (int i = 0; i < nodeList.Count; i++)
                {
                    AbstractReportableContainerNode currNode = nodeList[i];
                    // GetNodeCount(true) counts all descendants, so a root whose only children are
                    // empty groups still appears.
                    if ((currNode.Parent == null) && currNode.GetNodeCount(true) > 0)
                    {
                        this.columnSelectionTree.Nodes.Add(currNode);
                    }
                }                
            }
            this.SortColumnSelectionTree();
            this.columnSelectionTree.EndUpdate();
        }

        /// <summary>
        /// Sorts the children of each top-level column node; the roots keep their order.
        /// </summary>
        private void SortColumnSelectionTree()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(this.SortColumnSelectionTree));
                return;
            }

            foreach (RadTreeNode currNode in this.columnSelectionTree.Nodes)
            {
                currNode.Sort(new ColumnSelectionTreeSortStrategy());
            }
        }

        /// <summary>
        /// Shows the format's filter groups that have children, expanded, then appends the Mixed
        /// group with the pipeline's processes. Processes newer than the application version are
        /// hidden, and checked ones start expanded.
        /// </summary>
        private void loadRowFilterTree(ReportFormat format)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<ReportFormat>(loadRowFilterTree), (object)format);
                return;
            }

            this.rowFilterTree.Nodes.Clear();
            List<FilterGroupNode> nodeList = new List<FilterGroupNode>();
            if (this.filtersDictionary.TryGetValue(format, out nodeList)) // we are only displaying the shared filters
            {
                foreach (FilterGroupNode currNode in nodeList)
                {
                    if ((currNode.Parent == null) && currNode.Nodes.Count > 0)
                    {
                        this.rowFilterTree.Nodes.Add(currNode);
                        currNode.Expand();
                    }
                }
            }
            List<ProcessNode> process = ReportAttributeCollector.getReportableProcesses(this.advancedFilterPipeline);
            if (process != null && process.Count > 0)
            {
                // The Mixed group has no check box of its own.
                this.processGroupNode.CheckType = Telerik.WinControls.UI.CheckType.None;
                this.processGroupNode.Expand();
                this.rowFilterTree.Nodes.Add(this.processGroupNode);
               
                foreach (ProcessNode currNode in process)
                {
                    this.processGroupNode.Nodes.Add(currNode);

                    // Compares the application version with the process's own version.
                    if (this.info.Version < currNode.Process.getVersion())
                    {
                        currNode.Visible = false;
                    }
                    if (currNode.Checked)
                    {
                        currNode.Expand();
                    }
                    
                }
            }
        }

        /// <summary>
        /// Builds a process dictionary from the current Mixed group: each process with its check
        /// state and parameter values, keyed by reportable id.
        /// </summary>
        private Dictionary<string, UserSelectedFilter> getDefaultProcess()
        {
            Dictionary<string, UserSelectedFilter> filterSchemaDictionary = new Dictionary<string, UserSelectedFilter>();
            foreach (RadTreeNode node in this.processGroupNode.Nodes)
            {
                if (node is ProcessNode)
                {
                    ProcessNode currProcessNode = (ProcessNode)node;
                    string processName = currProcessNode.Meta.getReportableId();
                    List<object> parameters = new List<object>();
                    foreach (ParameterNode paramNode in currProcessNode)
                    {
                        parameters.Add(paramNode.ParameterValue);
                    }
                    UserSelectedFilter fil = new UserSelectedFilter(currProcessNode.Meta, currProcessNode.Checked, FilterType.WHERE_MISC);
                    fil.Parameters = parameters;
                    filterSchemaDictionary.Add(processName, fil);
                }
            }
            return filterSchemaDictionary;
        }

        /// <summary>
        /// Collects the process objects of the process nodes one level below each root, which is
        /// where the Mixed group keeps them.
        /// </summary>
        private List<IReportableProcess> getAllProcesses()
        {
            List<IReportableProcess> fulProcessList = new List<IReportableProcess>();
            foreach (RadTreeNode node in this.rowFilterTree.Nodes)
            {
                foreach (RadTreeNode innerNode in node.Nodes)
                {
                    if (innerNode is ProcessNode)
                    {
                        ProcessNode pNode = (ProcessNode)innerNode;
                        fulProcessList.Add(pNode.Process);
                    }
                }
            }
            return fulProcessList;
        }

        /// <summary>
        /// Collects every filter directly under a root as active, with its current parameter
        /// values.
        /// </summary>
        private Dictionary<string, Tuple<bool, List<object>>> selectAllFilters()
        {
            Dictionary<string, Tuple<bool, List<object>>> filters = new Dictionary<String, Tuple<bool, List<object>>>();
            foreach (RadTreeNode node in this.rowFilterTree.Nodes)
            {
                foreach (RadTreeNode innerNode in node.Nodes)
                {
                    FilterNode filNode = innerNode as FilterNode;
                    if (filNode != null)
                    {
                        List<object> parameters = new List<object>();
                        foreach (ParameterNode paramNode in filNode)
                        {
                            parameters.Add(paramNode.ParameterValue);
                        }
                        filters.Add(filNode.FilterMeta.getReportableId(), new Tuple<bool, List<object>>(true, parameters));
                    }
                }
            }
            return filters;
        }

        /// <summary>
        /// Recursively collects every initializer node with its check state and parameter values,
        /// keyed by reportable id; unchecked initializers are included with Active false.
        /// </summary>
        private Dictionary<string, UserSelectedInitializer> getActiveInitializers(List<RadTreeNode> nodeList)
        {
            Dictionary<string, UserSelectedInitializer> activeFilters = new Dictionary<string, UserSelectedInitializer>();
            foreach (RadTreeNode node in nodeList)
            {
                InitializerNode filNode = node as InitializerNode;
                if (filNode == null)
                {
                    foreach (KeyValuePair<string, UserSelectedInitializer> kvp in getActiveInitializers(node.Nodes.ToList()))
                    {
                        activeFilters.Add(kvp.Key, kvp.Value);
                    }
                }
                else
                {
                    List<object> parameters = new List<object>();
                    foreach (ParameterNode paramNode in filNode)
                    {
                        parameters.Add(paramNode.ParameterValue);
                    }
                    UserSelectedInitializer userSelectedFilter = new UserSelectedInitializer(filNode.InitializerMeta, filNode.Checked);
                    userSelectedFilter.Parameters = parameters;
                    activeFilters.Add(filNode.InitializerMeta.getReportableId(), userSelectedFilter);
                }
            }
            return activeFilters;
        }
        
        /// <summary>
        /// Recursively collects every filter node, checked or not, with its type and parameters,
        /// keyed by reportable id. WHERE_IN values become string arrays, and a null value adds no
        /// parameter.
        /// </summary>
        private Dictionary<string, UserSelectedFilter> getActiveFilters(List<RadTreeNode> nodeList)
        {
            Dictionary<string, UserSelectedFilter> activeFilters = new Dictionary<string, UserSelectedFilter>();
            foreach (RadTreeNode node in nodeList)
            {
                FilterNode filNode = node as FilterNode;
                if (filNode == null)
                {
                    foreach (KeyValuePair<string, UserSelectedFilter> kvp in getActiveFilters(node.Nodes.ToList()))
                    {
                        activeFilters.Add(kvp.Key, kvp.Value);   
                    }
                }
                else
                {
                    List<object> parameters = new List<object>();
                    foreach (ParameterNode paramNode in filNode)
                    {
                        if (paramNode.FilterType == FilterType.WHERE_IN)//check filter type for where_in
                        {
                            if (paramNode.ParameterValue != null)//if filter has values in
                            {
                                List<string> paramValue = new List<string>();
                                HashSet<string> paramValueArray = (HashSet<string>)paramNode.ParameterValue;
                                foreach (string s in paramValueArray)
                                {
                                    paramValue.Add(s);
                                }

                                parameters.Add(paramValue.ToArray());
                            }
                            
                        }
                        else
                        {
                            parameters.Add(paramNode.ParameterValue);
                        }
                    }
                    UserSelectedFilter fil = new UserSelectedFilter(filNode.FilterMeta, filNode.Checked, filNode.FilterType);
                    fil.Parameters = parameters;
                    activeFilters.Add(filNode.FilterMeta.getReportableId(), fil);
                }
            }            
            return activeFilters;
        }

        /// <summary>
        /// Descends through the nodes until it reaches initializer nodes and returns them in tree
        /// order; it does not look below an initializer.
        /// </summary>
        private List<InitializerNode> getInitializerNodes(List<RadTreeNode> nodeList)
        {
            List<InitializerNode> activeFilters = new List<InitializerNode>();
            foreach (RadTreeNode node in nodeList)
            {
                InitializerNode nextLeafNode = node as InitializerNode;
                if (nextLeafNode == null)
                {
                    activeFilters.AddRange(getInitializerNodes(node.Nodes.ToList()));
                }
                else
                {
                    InitializerNode filNode = node as InitializerNode;
                    if (filNode != null)
                    {
                        activeFilters.Add(filNode);
                    }
                }
            }
            return activeFilters;
        }

        /// <summary>
        /// Descends through the nodes until it reaches filter nodes and returns them in tree order;
        /// parameters under a filter are not searched.
        /// </summary>
        private List<FilterNode> getFilterNodes(List<RadTreeNode> nodeList)
        {
            List<FilterNode> activeFilters = new List<FilterNode>();
            foreach (RadTreeNode node in nodeList)
            {
                FilterNode nextLeafNode = node as FilterNode;
                if (nextLeafNode == null)
                {
                    activeFilters.AddRange(getFilterNodes(node.Nodes.ToList()));
                }
                else
                {
                    FilterNode filNode = node as FilterNode;
                    if (filNode != null)
                    {
                        activeFilters.Add(filNode);
                    }
                }
            }
            return activeFilters;
        }

        /// <summary>
        /// Returns the process nodes one level below each root.
        /// </summary>
        private List<ProcessNode> getProcessNodes()
        {
            List<ProcessNode> processNodeList = new List<ProcessNode>();
            foreach (RadTreeNode node in this.rowFilterTree.Nodes)
            {
                foreach (RadTreeNode innerNode in node.Nodes)
                {
                    if (innerNode is ProcessNode)
                    {
                        processNodeList.Add((ProcessNode)innerNode);
                    }
                }
            }
            return processNodeList;
        }

        /// <summary>
        /// The selection is cleared first because the filter tree's checked handler acts only on
        /// the selected node; the check changes below therefore neither reload the grid nor mark
        /// the schema changed.
        /// </summary>
        private void updateFilterTreeWithSchema(Dictionary<string, UserSelectedFilter> filterSchema, Dictionary<string, UserSelectedFilter> processSchema)
        {
            this.rowFilterTree.SelectedNode = null;
            this.updateFiltersWithSchema(filterSchema);
            this.updateProcessesWithSchema(processSchema);
        }

        /// <summary>
        /// Unchecks every filter group and filter, recursing into groups. WHERE_MISC parameters
        /// return to their defaults and labels, and WHERE_IN parameters are emptied; nodes of other
        /// types, such as the Mixed group, are left alone.
        /// </summary>
        private void resetFilterTreeToDefault(RadTreeNodeCollection nodeCollection)
        {
            foreach (RadTreeNode node in nodeCollection)
            {
                if (node is FilterGroupNode)
                {
                    node.CheckState = ToggleState.Off;
                    // force a return through the same loop by calling itself recursively with the Nodes as the target
                    resetFilterTreeToDefault(node.Nodes);
                }
                else if (node is FilterNode)
                {
                    FilterNode tempFilter = (FilterNode)node;
                    tempFilter.CheckState = ToggleState.Off;
                    foreach (ParameterNode tempParam in tempFilter)
                    {
                        tempParam.CheckState = ToggleState.Off;
                        if (tempParam.FilterType == FilterType.WHERE_MISC)
                        {
                            tempParam.ParameterValue = tempParam.ParamDefaultValue;
                            tempParam.Text = tempParam.getLabel();
                        }
                        else if (tempParam.FilterType == FilterType.WHERE_IN)
                        {
                            tempParam.ParameterValue = null;
                            tempParam.Text = "";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets every filter, then applies each schema entry to the filter found by id or
        /// deprecated name; a filter is checked only if the entry is active and the filter enabled.
        /// WHERE_MISC parameters are parsed by position from their string form. For WHERE_IN, every
        /// non-null parameter value becomes a string in a set given to each parameter node. An
        /// exception skips only the rest of that entry.
        /// </summary>
        private void updateFiltersWithSchema(Dictionary<string, UserSelectedFilter> filterDict)
        {
            this.resetFilterTreeToDefault(this.rowFilterTree.Nodes);
            foreach (KeyValuePair<string, UserSelectedFilter> kvp in filterDict)
            {
                try
                {
                    string key = kvp.Key;
                    UserSelectedFilter userFilter = kvp.Value;
                    FilterNode currFilter = this.tryFindFilter(key);
                    if (currFilter != null)
                    {
                        if (userFilter.Active && currFilter.Enabled)
                        {
                            currFilter.CheckState = ToggleState.On;
                        }
                        else
                        {
                            currFilter.CheckState = ToggleState.Off;
                        }
                        if (currFilter.FilterType == FilterType.WHERE_MISC)
                        {
                            int paramCounter = 0;
                            foreach (ParameterNode currParam in currFilter)
                            {
                                var processedParam = Util.validateType(currParam.MyType, ((List<object>)userFilter.Parameters)[paramCounter].ToString());
                                currParam.ParameterValue = processedParam;
                                currParam.Text = currParam.getLabel();
                                paramCounter++;
                            }
                        }
                        else if (currFilter.FilterType == FilterType.WHERE_IN)
                        {
                            foreach (ParameterNode currParam in currFilter)
                            {
                                HashSet<string> populationStrings = new HashSet<string>();
                                string tempStringParams = string.Empty;

                                if (((List<object>)userFilter.Parameters) != null)
                                {
                                    foreach (var item in ((List<object>)userFilter.Parameters))
                                    {
                                        if (item != null)
                                        {
                                            if (!String.IsNullOrEmpty(tempStringParams))
                                            {
                                                tempStringParams += ";" + item.ToString();
                                            }
                                            else
                                            {
                                                tempStringParams = item.ToString();
                                            }

                                            populationStrings.Add(item.ToString());
                                        }
                                    }

                                }
                                // Each parameter node gets its own set holding the same strings,
                                // and its text is emptied.
                                currParam.ParameterValue = populationStrings;
                                currParam.Text = "";
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    Console.Write("");
                }
            }
        }

        /// <summary>
        /// With a pipeline, resets every process to unchecked with default parameters, then applies
        /// the entries found by process id: active state first, then parameters by position.
        /// Processes absent from the schema stay off.
        /// </summary>
        private void updateProcessesWithSchema(Dictionary<string, UserSelectedFilter> schemaProcesses)
        {
            if (this.advancedFilterPipeline != null)
            {
                foreach (RadTreeNode currNode in this.processGroupNode.Nodes)
                {
                    // Every node in the Mixed group is unchecked first, so processes absent from
                    // the schema end up off.
                    currNode.CheckState = ToggleState.Off;
                    if (currNode is ProcessNode)
                    {
                        ProcessNode node = (ProcessNode)currNode;
                        foreach (ParameterNode currParam in node)
                        {
                            currParam.ParameterValue = currParam.ParamDefaultValue;
                            currParam.Text = currParam.getLabel();
                        }
                        // Each process node calls modifyProcess after its parameters are reset,
                        // and again after schema values are applied.
                        node.modifyProcess();
                    }
                }
                foreach (RadTreeNode currNode in this.processGroupNode.Nodes)
                {
                    ProcessNode currProcessNode = (ProcessNode)currNode;
                    UserSelectedFilter schemaProcess;
                    if (schemaProcesses.TryGetValue(currProcessNode.Process.getProcessId(), out schemaProcess))
                    {
                        currProcessNode.Process.Active = schemaProcess.Active;
                        currProcessNode.Checked = schemaProcess.Active;
                        int paramCounter = 0;
                        foreach (ParameterNode currParam in currProcessNode)
                        {
                            // When the schema stores fewer parameters than the node has, the
                            // remaining parameters keep their defaults.
                            if (((List<object>)schemaProcess.Parameters).Count > paramCounter)
                            {
                                var processedParam = Util.validateType(currParam.MyType, ((List<object>)schemaProcess.Parameters)[paramCounter].ToString());
                                currParam.ParameterValue = processedParam;
                                currParam.Text = currParam.getLabel();
                                paramCounter++;
                            }
                        }
                        currProcessNode.modifyProcess();
                    }
                }
            }
        }

        /// <summary>
        /// Finds a filter by its current reportable id or by a deprecated name, so entries stored
        /// under a deprecated name still apply.
        /// </summary>
        private FilterNode tryFindFilter(string filterKey)
        {
            List<FilterNode> targetList = this.getFilterNodes(this.rowFilterTree.Nodes.ToList());
            foreach (FilterNode currFilter in targetList)
            {
                if (currFilter.FilterMeta.getReportableId().Equals(filterKey) || currFilter.findDeprecatedName(filterKey))
                {
                    return currFilter;
                }
            }
            return null;
        }

        private void rowFilterTree_EditorRequired(object sender, TreeNodeEditorRequiredEventArgs e)
        {
        }

        /// <summary>
        /// A click on a WHERE_MISC parameter starts editing it, with the node text reset to its
        /// label first.
        /// </summary>
        private void rowFilterTree_NodeMouseClick(object sender, RadTreeViewEventArgs e)
        {
            RadTreeNode selectedNode = rowFilterTree.SelectedNode;
            if (selectedNode is ParameterNode && ((ParameterNode)selectedNode).FilterType == FilterType.WHERE_MISC)
            {
                selectedNode.Text = ((ParameterNode)selectedNode).getLabel();
                // Editing is enabled per click and switched off again in Edited.
                rowFilterTree.AllowEdit = true;
                selectedNode.BeginEdit();
            }
        }

        /// <summary>
        /// Validates an edited parameter. Other parameters are parsed to the parameter's type and
        /// checked by the node. On success the value is stored, the text stays the label and the
        /// schema is marked changed; on failure the label is restored and the node's error message
        /// is shown.
        /// </summary>
        private void rowFilterTree_ValueValidating(object sender, TreeNodeValidatingEventArgs e)
        {
            RadTreeNode selectedNode = rowFilterTree.SelectedNode;
            string mText;
            if (e.NewValue != null)
            {
                mText = e.NewValue.ToString();
            }
            else
            {
                mText = "";
            }

            if (selectedNode is ParameterNode)
            {
                if (((ParameterNode)selectedNode).FilterType == FilterType.WHERE_IN)
                {
                    // WHERE_IN parameters keep their label, and paramEdited still makes Edited
                    // reload the grid.
                    e.NewValue = ((ParameterNode)selectedNode).getLabel();
                    this.paramEdited = true;
                    return;
                }
                Type originalFormat = ((ParameterNode)selectedNode).MyType;
                object newFormat = Util.validateType(originalFormat, mText);
                ParameterNode parameterNode = (ParameterNode)selectedNode;

                if (newFormat != null && parameterNode.validate(mText))
                {
                    ((ParameterNode)selectedNode).ParameterValue = newFormat;
                    e.NewValue = ((ParameterNode)selectedNode).getLabel();
                    this.paramEdited = true;
                    this.setSchemaChanged(true);
                }
                else
                {
                    e.NewValue = ((ParameterNode)selectedNode).getLabel();
                    this.paramEdited = false;
                    RadMessageBox.Show(this.FindForm(), parameterNode.getErrorMsg(), "Parameter Error", MessageBoxButtons.OK, RadMessageIcon.Error);
                }
            }
        }

        /// <summary>
        /// WHERE_MISC parameters open with their raw value; any other node ends editing at once.
        /// </summary>
        private void rowFilterTree_EditorInitialized(object sender, TreeNodeEditorInitializedEventArgs e)
        {
            RadTreeNode currNode = rowFilterTree.SelectedNode;
            if (currNode is ParameterNode)
            {
                if (((ParameterNode)currNode).FilterType == FilterType.WHERE_MISC)
                {
                    e.Editor.Value = ((ParameterNode)currNode).ParameterValue;
                }
                else
                {
                    e.Editor.EndEdit();
                }
            }
        }

        /// <summary>
        /// After an accepted edit, editing is switched off, a parameter under a process is pushed
        /// into that process, and the grid reloads.
        /// </summary>
        private void rowFilterTree_Edited(object sender, TreeNodeEditedEventArgs e)
        {
            RadTreeViewElement treeView = sender as RadTreeViewElement;
            RadTreeNode selectedNode = rowFilterTree.SelectedNode;
            if (treeView != null && this.paramEdited)
            {                
                rowFilterTree.AllowEdit = false;
                if (selectedNode.Parent is ProcessNode)
                {
                    ProcessNode processSelectedNode = (ProcessNode)selectedNode.Parent;
                    processSelectedNode.modifyProcess();
                }
                this.reloadReportDataGrid();
            }
        }
        #endregion
        #region Report loading/exporting

        /*
         * called when something changes with the Columns, Filters or Processes in the interface
         */
        private void loadReport()
        {
            // Only Normal mode builds previews. The current row index is kept for the new grid,
            // and loadingSchema is cleared right after the build starts, not when it ends.
            if (mode == ReportDisplayMode.Normal)
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new Action(this.loadReport));
                    return;
                }
                if (this.reportView != null)
                {
                    reportIndex = this.reportView.getCurrentRowIndex(); // we need to replace the current report with a new report. we need to find save the current index so that we can replace it with the saved index
                }
                this.initializeReport();
                // make UI available
                this.loadingSchema = false;
            }
        }

        /// <summary>
        /// Icons that updateReportView uses in place of icon keys.
        /// </summary>
        public void setCustomIcons(Dictionary<string, Icon> icons)
        {
            this.customIcons = icons;
        }

        /// <summary>
        /// Starts a preview build unless one has completed since the last reset. The old grid is
        /// released, the loading image shown, and a cancellable worker recorded in reportWorkerList
        /// so loadSchema can cancel it.
        /// </summary>
        private void initializeReport()
        {
            if (!this.isReportInitialized)
            {
                try
                {
                    if (this.reportView != null)
                    {
                        this.reportView.clear();
                        this.reportView = null;
                    }

                    // The loading image replaces whatever the data area showed.
                    this.dataViewPanel.Controls.Clear();
                    this.dataViewPanel.Controls.Add(this.loadPanel);

                    BackgroundWorker reportWorker = new BackgroundWorker();
                    reportWorker.WorkerReportsProgress = true;
                    reportWorker.WorkerSupportsCancellation = true;
                    reportWorker.DoWork -= rw_BuildReport;
                    reportWorker.DoWork += rw_BuildReport;
                    reportWorker.RunWorkerCompleted -= rw_ReportBuilt;
                    reportWorker.RunWorkerCompleted += rw_ReportBuilt;
                    this.reportWorkerList.Add(reportWorker);
                    reportWorker.RunWorkerAsync();
                }
                catch (Exception err)
                {
                    Console.WriteLine(err.Message.ToString());
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread. It finds the deepest class with checked columns and builds a
        /// preview exporter for the selected format, limited to info.RowCount rows and to that
        /// class index plus one; for example, index 1 gives a limit of 2. getSelectedSchema is
        /// marshalled to the UI thread. Cancellation is checked before and after the export, and an
        /// exception is logged while the completion handler still runs.
        /// </summary>
        private void rw_BuildReport(object sender, DoWorkEventArgs e)
        {
            try
            {
                BackgroundWorker worker = sender as BackgroundWorker;
                ReportableClass deepestReportableClass = null;
                int deepestClassIndex = -1;

                if (ReportableContainerNodeHandler.getDeepestActiveReportableAttributes(this.columnSelectionTree.Nodes, getSelectedSchema().Format, ref deepestReportableClass, ref deepestClassIndex))
                {
                    int limit = deepestClassIndex + 1;
                    ReportSchema currSchema = this.getSelectedSchema();
                    if (currSchema.Format == ReportFormat.Normal)
                    {
                        // The normal preview passes the processes read from the tree, with null in
                        // the two positions that exports use for columns and writer.
                        this.previewExporter = new SequentialReportExporter((int)info.Version, this.rootObject, this.getAllProcesses(), null, null, this.getActiveFilters(this.rowFilterTree.Nodes.ToList()), this.getActiveInitializers(this.rowFilterTree.Nodes.ToList()), true, false, info.RowCount, limit, -1, true);
                    }
                    else if (currSchema.Format == ReportFormat.PivotReport)
                    {
                        this.previewExporter = new PivotReportExporter((int)info.Version, this.rootObject, this.info.PivotType, null, null, this.getActiveFilters(this.rowFilterTree.Nodes.ToList()), this.getActiveInitializers(this.rowFilterTree.Nodes.ToList()), true, false, info.RowCount, limit, -1, true);
                        // Only the pivot preview forwards the entry-initialisation events.
                        this.previewExporter.BeginInitializeEntry += previewExporter_BeginInitializeEntry;
                        this.previewExporter.EndInitializeEntry += previewExporter_EndInitializeEntry;
                    }

                    // Removing before adding keeps one subscription per handler.
                    this.previewExporter.EntryProcessed -= this.currReportCollection_EntryProcessed;
                    this.previewExporter.EntryProcessing -= this.currReportCollection_EntryProcessing;
                    this.previewExporter.EntryProcessed += this.currReportCollection_EntryProcessed;
                    this.previewExporter.EntryProcessing += this.currReportCollection_EntryProcessing;
                    if (!worker.CancellationPending)
                    {
                        this.previewExporter.initExport();
                        this.previewExporter.doExport(worker);
                    }
                    
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception err)
            {
                MessageLoggerNS.MessageLogger.getInstance().logLine("Report building GUI: " + err.Message, MessageLoggerNS.ErrorLevel.ERROR, MessageLoggerNS.MessageType.BUG, err);
                Console.WriteLine(err.ToString());
            }
        }

        private void previewExporter_EndInitializeEntry(object sender, EntryProcessEventArgs e)
        {
            if (this.EndInitializeEntry != null)
            {
                this.EndInitializeEntry(sender, e);
            }
        }

        private void previewExporter_BeginInitializeEntry(object sender, EntryProcessEventArgs e)
        {
            if(this.BeginInitializeEntry != null)
            {
                this.BeginInitializeEntry(sender, e);
            }
        }

        /// <summary>
        /// Runs on the UI thread after a preview build. Unless the build was cancelled, the column
        /// list is repeated per pivot id for pivot exports or put in the selected schema's order
        /// otherwise, and a new grid is built. The worker is removed from the list either way, and
        /// the parameterless loadSchema runs; it loads only if both gate flags allow, and otherwise
        /// just resets them.
        /// </summary>
        private void rw_ReportBuilt(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                BackgroundWorker worker = sender as BackgroundWorker;

                // A cancelled build keeps isReportInitialized false, so the next reload starts a
                // fresh build.
                if (!e.Cancelled)
                {
                    this.isReportInitialized = true;
                    List<string> pivotIds = new List<string>();
                    if (this.previewExporter.isPivotExport())
                    {
                        pivotIds = this.previewExporter.getPivotIds();
                    }

                    List<ReportColumn> columnStateInfoWithPivotColums = new List<ReportColumn>();

                    if (pivotIds.Count > 0)
                    {
                        columnStateInfoWithPivotColums = this.getChangedColumnStateInfo(this.columnSelectionTree.Nodes.ToList(), pivotIds, info.PivotType);
                    }
                    else
                    {
                        columnStateInfoWithPivotColums = this.setUserSchemaOrderWithPivotColumns(this.getChangedColumnStateInfo(this.columnSelectionTree.Nodes.ToList(), pivotIds, info.PivotType));
                    }

                    this.reloadReportPanel(columnStateInfoWithPivotColums, previewExporter.isPivotExport());
                }
                this.reportWorkerList.Remove(worker);

                //makes UI available. report panel loaded successfully
                this.loadSchema();
            }
            catch (Exception err)
            {
                MessageLoggerNS.MessageLogger.getInstance().logLine("Report built (GUI): " + err.Message, MessageLoggerNS.ErrorLevel.ERROR, MessageLoggerNS.MessageType.BUG, err);
                Console.WriteLine(err.ToString());
            }
        }

        private void currReportCollection_EntryProcessing(object sender, EntryProcessEventArgs e)
        {
            this.OnEntryProcessing(this, e);
        }

        private void currReportCollection_EntryProcessed(object sender, EntryProcessEventArgs e)
        {
            this.OnEntryProcessed(this, e);
        }

        /// <summary>
        /// Creates the grid for the given columns. Users may reorder columns only in non-pivot
        /// reports, and a reorder marks the schema changed.
        /// </summary>
        private void reloadReportPanel(List<ReportColumn> activeColumns, bool isPivot)
        {
            this.reportView = new CustomReport(activeColumns, this.metaReportName);
            this.reportView.setColumnOrdering(!isPivot);
            this.reportView.ColumnsOrderChanged -= new EventHandler<ColumnsChangedEventArgs>(reportView_ColumnsOrderChanged);
            this.reportView.ColumnsOrderChanged += new EventHandler<ColumnsChangedEventArgs>(reportView_ColumnsOrderChanged);

            ReportableClass deepestReportableClass = null;
            int depth = -1;
            if (ReportableContainerNodeHandler.getDeepestActiveReportableAttributes(this.columnSelectionTree.Nodes, getSelectedSchema().Format, ref deepestReportableClass, ref depth))
            {
                updateReportView(deepestReportableClass, depth, getNumVisibleColumns(activeColumns));
            }
        }

        void reportView_ColumnsOrderChanged(object sender, ColumnsChangedEventArgs e)
        {
            this.setSchemaChanged(true);
        }

        /// <summary>
        /// With visible columns, binds the grid to the export at the deepest class index, swaps it
        /// into the data area, restores the saved row, and sets the view name and icon, preferring
        /// a custom icon with the same key. With none, it shows the no-data panel and clears the
        /// view name.
        /// </summary>
        private void updateReportView(ReportableClass deepestReportableClass, int deepestClassIndex, int numVisibleColumns)
        {
            if (numVisibleColumns > 0)
            {
                if (this.reportView != null && this.previewExporter != null && deepestReportableClass != null)
                {
                    this.reportView.setReportable(this.previewExporter.getExport(deepestClassIndex));
                    // The data area's controls are swapped between BeginInit and EndInit.
                    this.dataViewPanel.BeginInit();
                    this.dataViewPanel.Controls.Clear();
                    this.dataViewPanel.Controls.Add(this.reportView);
                    this.dataViewPanel.EndInit();
                    this.dataViewPanel.Refresh();
                    // The row index saved by loadReport is restored.
                    this.reportView.setCurrentRowIndex(this.reportIndex);
                    this.reportView.setViewName(deepestReportableClass.getReportName());
                    string icon = deepestReportableClass.getIconKey();
                    if (this.customIcons != null && this.customIcons.ContainsKey(icon))
                    {
                        this.reportView.setViewIcon(this.customIcons[icon]);
                    }
                    else
                    {
                        this.reportView.setViewIcon(deepestReportableClass.getIconKey());
                    }
                }
            }
            else
            {
                this.dataViewPanel.Controls.Clear();
                this.dataViewPanel.Controls.Add(this.noDataPanel);
                if (this.reportView != null)
                {
                    this.reportView.setViewName("");
                }
            }
        }

        #endregion

        #region Report exporting

        private void cancelExportLink_Click(object sender, EventArgs e)
        {
            this.cancelExport();
        }

        /// <summary>
        /// The kit option is offered only when the version is exactly SoftwareVersionType.Inception
        /// and kit export is supported.
        /// </summary>
        public string getSearchFilter()
        {
            if (this.info.Version == SoftwareVersionType.Inception && this.info.SupportsKitExport)
            {
                return "Tab Separated XLS Files (*.xls)|*.xls|TSV Files (*.tsv)|*.tsv|CSV Files (*.csv)|*.csv|Fensatix Kit (*.kit)|*.kit";
            }
            return "Tab Separated XLS Files (*.xls)|*.xls|TSV Files (*.tsv)|*.tsv|CSV Files (*.csv)|*.csv";
        }

        /// <summary>
        /// Example: report name My Exp and a deepest class named Rows give My_Exp_Rows. Only the
        /// fallback without a class name goes through FileUtil.toValidFileName.
        /// </summary>
        public string getReportName()
        {
            string autoName = metaReportName.Replace(" ", "_");
            ReportableClass deepestReportableClass = null;
            int depth = -1;
            if (ReportableContainerNodeHandler.getDeepestActiveReportableAttributes(this.columnSelectionTree.Nodes, getSelectedSchema().Format, ref deepestReportableClass, ref depth))
            {
                string tempName = deepestReportableClass.getReportName();
                if (!tempName.Equals(""))
                {
                    return autoName + "_" + tempName;
                }
            }
            return FileUtil.toValidFileName(autoName);

        }

        /// <summary>
        /// Starts a file export. The suggested name is the report name, an underscore and a time
        /// stamp, and subscribers may replace it. A kit export needs kit details: closing the kit
        /// form without them leaves no writer, and nothing is exported. A valid writer switches the
        /// export area to its busy state and starts the worker with false, meaning not a database
        /// export.
        /// </summary>
        private void txtFileExportButton_Click(object sender, EventArgs args)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog1 = System.Windows.Forms.SmartFileDialog.getSaveFileDialog(this.GetType().Name);
            saveFileDialog1.FileName = this.OnExportNameRequested(this.getReportName() + "_" + Util.getTimeStampString(), this.rootObject, this.getSelectedSchemaName());
            saveFileDialog1.Filter = this.getSearchFilter();

            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.OnExporting(new DataExportingEventArgs(saveFileDialog1.FileName, this.rootObject));

                exportParams = new ExportFormatStrategy(saveFileDialog1.FileName);
                // Kit exports need the temporary destination from the consumer info.
                exportParams.TemporaryKitFileDestination = info.TemporaryKitFileDestination;
                if (exportParams.isKitFormat())
                {  
                    // Cleared first, so a kit form closed without details leaves no writer from an
                    // earlier export.
                    this.writer = null;
                    KitForm getKitDetails = new KitForm(this.info.AppIcon);
                    getKitDetails.ShowDialog();
                    KitAttribute att = getKitDetails.getKitAttribute();
                    if (att != null)
                    {
                        this.writer = new KitWriteStrategy(exportParams, att, ReportableInterfaceHandler.getMetaInfo(rootObject), this.getActiveFilters(this.rowFilterTree.Nodes.ToList()), this.getActiveInitializers(this.rowFilterTree.Nodes.ToList()), this.getAllProcesses());
                    }
                    getKitDetails.Dispose();
                }
                else
                {
                    this.writer = new FlatFileWriteStrategy(exportParams, false);
                }

                if (this.writer != null && this.writer.Valid)
                {
                    BackgroundWorker exportWorker = new BackgroundWorker();
                    // The busy panel appears and the bar starts at the initialising message before
                    // the worker runs.
                    this.displayNumRows();
                    this.updateExportStatus(1, 0, false);
                    exportWorker.WorkerReportsProgress = true;
                    exportWorker.DoWork -= new DoWorkEventHandler(this.ew_StartReportExport);
                    exportWorker.DoWork += new DoWorkEventHandler(this.ew_StartReportExport);
                    exportWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(this.ew_ReportExported);
                    exportWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.ew_ReportExported);
                    exportWorker.ProgressChanged -= new ProgressChangedEventHandler(this.exportWorker_ProgressChanged);
                    exportWorker.ProgressChanged += new ProgressChangedEventHandler(this.exportWorker_ProgressChanged);
                    exportWorker.RunWorkerAsync(false);
                }
            }
            saveFileDialog1.Dispose();
        }

        /// <summary>
        /// Creates the database writer and hands its stream object to the DB export subscriber,
        /// showing a wait cursor meanwhile; errors are logged and shown in a message box.
        /// </summary>
        private void dbExportLink_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                this.writer = new DBWriteStrategy();
                this.OnDBExportFormRequested(this, new DBExportEventArgs(writer.getStreamObject()));
                this.Cursor = Cursors.Default;
            }
            catch (Exception err)
            {
                MessageLoggerNS.MessageLogger.getInstance().logLine("Exporting report (GUI): " + err.Message, MessageLoggerNS.ErrorLevel.ERROR, MessageLoggerNS.MessageType.BUG, err);
                MessageBox.Show(err.Message);
            }
        }

        /// <summary>
        /// Worker progress moves the bar directly.
        /// </summary>
        private void exportWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.exportProgressBar.Value1 = e.ProgressPercentage;
        }

        /// <summary>
        /// Runs on the worker thread and builds the export exporter, always without a row limit.
        /// For normal file exports, the grid's column state is used when a grid exists; otherwise
        /// the tree's is used, with the pipeline's processes if there is a pipeline. Pivot exports
        /// use the tree's columns.
        /// </summary>
        private void ew_StartReportExport(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // The worker argument is true for the database export and false for file exports.
            bool databaseExport = (bool)e.Argument;
            if (this.writer != null)
            {
                ReportSchema schema = this.getSelectedSchema();
                Console.WriteLine("Starting report thread...");
                if (databaseExport)
                {
                    // The database export takes its columns, filters, initializers and processes
                    // from a schema file named after the DatabaseSchema enum value, the name
                    // isLockedForEdit reserves.
                    string tempSchemaPath = Path.Combine(info.SchemaDirPath, ReportSchemaType.DatabaseSchema.ToString());
                    List<ReportColumn> columns = new List<ReportColumn>();
                    Dictionary<string, UserSelectedFilter> filters = new Dictionary<string, UserSelectedFilter>();
                    Dictionary<string, UserSelectedFilter> processes = new Dictionary<string, UserSelectedFilter>();
                    Dictionary<string, UserSelectedInitializer> initializers = new Dictionary<string, UserSelectedInitializer>();
                    string verNum = null;
                    bool locked = false;
                    ReportFormat format = ReportFormat.Normal;
                    // readSchema fills the ref arguments from the file.
                    ReportSchemaHandler.readSchema(tempSchemaPath, ref columns, ref filters, ref initializers, ref processes, ref locked, ref format, ref verNum);

                    this.reportExporter = new SequentialReportExporter((int)info.Version, this.rootObject, this.getAllProcesses(), columns, this.writer, filters, initializers, true, true, -1, -1, -1, false);
                }
                else if (schema.Format == ReportFormat.Normal)
                {
                    if (this.reportView != null)
                    {
                        this.reportExporter = new SequentialReportExporter((int)info.Version, this.rootObject, this.getAllProcesses(), this.reportView.getColumnStateInfo(null), this.writer, this.getActiveFilters(this.rowFilterTree.Nodes.ToList()), this.getActiveInitializers(this.rowFilterTree.Nodes.ToList()), databaseExport, true, -1, -1, -1, false);
                    }
                    else
                    {
                        this.reportExporter = new SequentialReportExporter((int)info.Version, this.rootObject, this.advancedFilterPipeline != null ? this.advancedFilterPipeline.ToList() : this.getAllProcesses(), this.getChangedColumnStateInfo(this.columnSelectionTree.Nodes.ToList()), this.writer, this.getActiveFilters(this.rowFilterTree.Nodes.ToList()), this.getActiveInitializers(this.rowFilterTree.Nodes.ToList()), databaseExport, true, -1, -1, -1, false);
                    }
                }
                else if (schema.Format == ReportFormat.PivotReport)
                {
                    this.reportExporter = new PivotReportExporter((int)info.Version, this.rootObject, this.info.PivotType, this.getChangedColumnStateInfo(this.columnSelectionTree.Nodes.ToList()), this.writer, this.getActiveFilters(this.rowFilterTree.Nodes.ToList()), this.getActiveInitializers(this.rowFilterTree.Nodes.ToList()), false, true, -1, -1, -1, false);
                }

                this.reportExporter.EntryProcessed -= this.export_EntryProcessed;
                this.reportExporter.EntryProcessing -= this.export_EntryProcessing;
                this.reportExporter.ExportProcessed -= new ExportProcessedHandler(export_ExportProcessed);
                this.reportExporter.BeginInitializeEntry -= previewExporter_BeginInitializeEntry;
                this.reportExporter.EndInitializeEntry -= previewExporter_EndInitializeEntry;
                this.reportExporter.EntryProcessed += this.export_EntryProcessed;
                this.reportExporter.EntryProcessing += this.export_EntryProcessing;
                this.reportExporter.ExportProcessed += new ExportProcessedHandler(export_ExportProcessed);
                this.reportExporter.BeginInitializeEntry += previewExporter_BeginInitializeEntry;
                this.reportExporter.EndInitializeEntry += previewExporter_EndInitializeEntry;
                // File export workers do not enable cancellation, so for them this is always
                // false; cancelExport aborts the exporter instead.
                if (!worker.CancellationPending)
                {
                    this.reportExporter.initExport();
                    this.reportExporter.doExport(worker);
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Kit exports stop at 99 percent with a kit-meta message and raise KitExported, leaving
        /// the bar visible. Other exports report 100 percent, which restores the idle export area;
        /// database exports, with exportParams null, take that branch.
        /// </summary>
        private void ew_ReportExported(object sender, RunWorkerCompletedEventArgs e)
        {
            if (exportParams != null && exportParams.isKitFormat())
            {
                this.updateExportStatus(99, this.writer.getRowsWritten(), true);
                exportProgressBar.Text = "Generating Kit Meta...";
                OnKitExportFinished(this, new KitExportFinishedEventArgs(exportParams.getDatFileDestination()));
            }
            else
            {
                this.updateExportStatus(100, this.writer.getRowsWritten(), true);
            }
        }

        private void export_EntryProcessed(object sender, EntryProcessEventArgs e)
        {
            this.OnEntryProcessed(sender, e);
        }

        private void export_EntryProcessing(object sender, EntryProcessEventArgs e)
        {
            this.OnEntryProcessing(sender, e);
        }

        /// <summary>
        /// Only progress below 100 is shown here; the worker's completion handler reports
        /// completion.
        /// </summary>
        private void export_ExportProcessed(object sender, ExportProcessedEventArgs e)
        {
            if (e.percentage < 100)
            {
                this.updateExportStatus(e.percentage, e.totalExported, true);
            }
        }

        /// <summary>
        /// Switches the export area to its busy state, with Cancel and the progress bar.
        /// </summary>
        private void displayNumRows()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(displayNumRows));
                return;
            }            
            this.exportPanel.Controls.Clear();
            this.exportPanel.Controls.Add(this.getActiveExportPanel());
        }

        
        /// <summary>
        /// Updates the bar from any thread. With displayInitMessage false, only the text changes,
        /// to the initialising message. Otherwise the value is capped at 100 and the text shows
        /// percent and count; for example, 42 and 1300 give 42% (1300). Any p of 100 or more resets
        /// and hides the bar and restores the idle export area.
        /// </summary>
        public void updateExportStatus(int p, int quantity, bool displayInitMessage = true)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<int, int, bool>(this.updateExportStatus), p, quantity, displayInitMessage);
                return;
            }
            if(!displayInitMessage)
            {
                exportProgressBar.Text = "Initializing Export...";
            }
            else
            {
                exportProgressBar.Value1 = Math.Min(100, p);
                exportProgressBar.Text = p.ToString() + "% (" + quantity.ToString() + ")";
            }
            if (p >= 100)
            {
                this.exportProgressBar.Value1 = 0;
                this.exportProgressBar.Visible = false;
                this.exportPanel.Controls.Clear();
                this.exportPanel.Controls.Add(this.getInActiveExportPanel());
            }
            else
            {
                this.exportProgressBar.Visible = true;
            }
        }
        #endregion

        #region public functions
        /// <summary>
        /// Returns the data source given at construction.
        /// </summary>
        public Object getRootObject()
        {
            return this.rootObject;
        }

        /// <summary>
        /// Turns a blank panel into a Normal one, once. Defaults are initialized if not done yet
        /// and the trees and controls built; then the parameterless loadSchema applies whatever
        /// getSelectedSchema returns, if both gate flags allow, and in Normal mode that now also
        /// builds a preview.
        /// </summary>
        public void removeBlankPage()
        {
            if (this.isPanelBlank)
            {
                this.mode = ReportDisplayMode.Normal;
                this.isReportInitialized = false;
                this.txtExportLink.Visible = true;
                List<ReportFormat> formatList = new List<ReportFormat>() { ReportFormat.Normal, ReportFormat.PivotReport };
                this.initializeDefaultFilters(formatList);
                this.loadRowFilterTree(info.DefaultReportFormat);
                this.initGUI();
                List<ReportFormat> formatList2 = new List<ReportFormat>() { ReportFormat.Normal, ReportFormat.PivotReport };
                this.initializeDefaultColumns(formatList2);
                List<ReportFormat> formatList3 = new List<ReportFormat>() { ReportFormat.Normal, ReportFormat.PivotReport };
                this.initializeDefaultProcesses(formatList3);
                this.loadColumnSelectionTree(ReportFormat.Normal);
                this.loadSchema();
                this.isPanelBlank = false;
                this.legalSchemaIndexChange = false;
            }
        }

        /// <summary>
        /// Runs a database export on a cancellable worker with argument true; clearing exportParams
        /// makes completion report 100 percent. It relies on writer having been set, as
        /// dbExportLink_Click does, and with no writer the worker does nothing.
        /// </summary>
        public void beginDatabaseExport()
        {
            BackgroundWorker exportWorker = new BackgroundWorker();
            exportWorker.WorkerReportsProgress = true;
            exportWorker.WorkerSupportsCancellation = true;
            exportWorker.DoWork -= new DoWorkEventHandler(this.ew_StartReportExport);
            exportWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(this.ew_ReportExported);
            exportWorker.ProgressChanged -= this.exportWorker_ProgressChanged;
            exportWorker.DoWork += new DoWorkEventHandler(this.ew_StartReportExport);
            exportWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.ew_ReportExported);
            exportWorker.ProgressChanged += this.exportWorker_ProgressChanged;
            this.exportParams = null;
            exportWorker.RunWorkerAsync(true);
        }

        /// <summary>
        /// Forces a preview rebuild. With a handle, it resets the initialized flag and the recorded
        /// column node and runs loadReport, which acts only in Normal mode; without a handle, a
        /// single HandleCreated subscription defers the rebuild.
        /// </summary>
        public void reloadReportDataGrid()
        {
            if (this.IsHandleCreated)
            {
                this.isReportInitialized = false;
                // The recorded column node is dropped, so a stale leaf cannot trigger a later
                // reload.
                this.lastChangedColumnNode = null;
                this.loadReport();
            }
            else
            {
                this.HandleCreated -= ReportPanel_HandleCreated;
                this.HandleCreated += ReportPanel_HandleCreated;
            }
        }

        /// <summary>
        /// Restores the idle export area and shows the file export link.
        /// </summary>
        public void addExportPanel()
        {
            this.exportPanel.Controls.Clear();
            this.exportPanel.Controls.Add(this.getInActiveExportPanel());
            this.txtExportLink.Visible = true;
        }

        /// <summary>
        /// Takes effect for the next grid and the next export name.
        /// </summary>
        public void resetMetaReportName(string name)
        {
            this.metaReportName = name;
        }

        public void reApplyFilters()
        {
        }

        /// <summary>
        /// Public entry for a silent refresh of the schema list.
        /// </summary>
        public void reLoadSchemaListBox()
        {
            this.loadSchemaTreeSilently();
        }
        #endregion
        #region destructor
        /// <summary>
        /// Aborts the running export and restores the idle export area at once; the worker's
        /// completion handler still runs afterwards.
        /// </summary>
        public void cancelExport()
        {
            if (this.reportExporter != null)
            {
                this.reportExporter.abortExport();
                this.exportPanel.Controls.Clear();
                this.exportPanel.Controls.Add(this.getInActiveExportPanel());
            }
        }

        /// <summary>
        /// Releases the grid, empties both trees and the default column and filter dictionaries,
        /// ignores any exception, and then disposes the control.
        /// </summary>
        public void dispose()
        {
            try {
                if (this.reportView != null) {
                    this.reportView.clear();
                    this.reportView.dispose();
                }


                if (columnSelectionTree != null)
                {
                    columnSelectionTree.Nodes.Clear();
                }
                if (rowFilterTree != null)
                {
                    rowFilterTree.Nodes.Clear();
                }

                if (defaultColumnSchemaDictionary != null)
                {
                    defaultColumnSchemaDictionary.Clear();
                }

                if (defaultFiltersDictionary != null)
                {
                    defaultFiltersDictionary.Clear();
                }

                previewExporter = null;
                if (treeExpansionManager != null)
                {
                    treeExpansionManager.Dispose();
                }
            }
            catch (Exception) {
                 }
            this.Dispose();
        }

        /// <summary>
        /// Disposes the designer components before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region schema saving
        /// <summary>
        /// Clears activeReport, so later watcher events only refresh the schema list.
        /// </summary>
        public void deactivateReport()
        {
            this.activeReport = false;
        }

        /*
         * if returns true (user clicked ok) then proceed with schema change. if returns false the user has canceled the request
         */
        public bool showSaveSchemaPopup()
        {         
            // Asks only when unsaved changes exist.
            bool done = true;
            if (schemaChanged)
            {
                ReportSchema currSchema = this.getSelectedSchema();
                if (currSchema != null)
                {
                    DialogResult result = RadMessageBox.Show(this.FindForm(), "Do you want to save the changes you made to '" + currSchema + "'?", "Unsaved changes", MessageBoxButtons.YesNoCancel, RadMessageIcon.Question);
                    // Yes on an unlocked schema saves it in place and lets the change proceed.
                    if (result == DialogResult.Yes && currSchema.Locked == false)
                    {
                        trySaveSchema(currSchema);
                    }
                    else if (result == DialogResult.Yes && currSchema.Locked == true)
                    {
                        // A locked schema cannot be saved in place, so Yes opens the Save As box
                        // and the change is refused, leaving room to name a copy.
                        this.saveSchemaAsLink_Click(null, null);
                        done = false;
                    }
                    else if (result == DialogResult.Cancel)
                    {
                        // Cancel refuses the change.
                        done = false;
                    }
                    else if (result == DialogResult.No)
                    {
                        // No reapplies the stored schema, discarding the edits, before the change
                        // proceeds.
                        this.loadSchema(currSchema);
                        schemaChanged = false;
                    }
                }
            }
            return done;
        }
        #endregion
    
        /// <summary>
        /// Orders column tree nodes: non-column nodes come before column leaves and compare by
        /// text, while column leaves compare by their meta label. Example: a group Peaks sorts
        /// before a column Area.
        /// </summary>
        internal class ColumnSelectionTreeSortStrategy : IComparer<RadTreeNode>
        {
            public int Compare(RadTreeNode a, RadTreeNode b)
            {
                if (a is ReportableColumnNode && b is ReportableColumnNode)
                {
                    // Labels compare with string.CompareTo, which is culture-sensitive.
                    return ((ReportableColumnNode)a).Meta.getLabel().CompareTo(((ReportableColumnNode)b).Meta.getLabel());
                }
                else if (a is ReportableColumnNode && !(b is ReportableColumnNode))
                {
                    return 1;
                }
                else if (!(a is ReportableColumnNode) && b is ReportableColumnNode)
                {
                    return -1;
                }
                return a.Text.CompareTo(b.Text);
            }
        }
        
    }
}
