/*
 * Exercises the QC store end to end. QcWriter writes runs into a repository under a per-test
 * temporary folder, and QCReader reads back run data and metric values, including hand-written
 * files in older layouts. A QCPanel hosted in a WinForms form shows that repository. The tests
 * drive its tree, links, context menu and modal dialogs by pumping the message loop with waitFor
 * and answering dialogs from a timer. The constructor sets up the instrument registry and then
 * QCManager. Dispose deletes the whole folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using EnvironmentVariables;
using GuiTemplates.VersionedContextMenuControls;
using ProteomicsTools.Data;
using QualityControl;
using QualityControl.Enums;
using QualityControl.GUI;
using QualityControl.GUI.PlotElements;
using QualityControl.GUI.QCFileSystemNodes;
using QualityControl.QCReaderNS;
using QualityControl.QCWriter;
using QualityControl.Utils;
using ReportableInterface;
using Telerik.WinControls.UI;
using Tests.Gui;
using Xunit;

namespace Tests.QC
{
    /// <summary>
    /// A run as the search writes its QC values: scan counts and the TIC retention times, under
    /// the ids of the search's run.
    /// </summary>
    [QcClass("Run", typeof(TestQcRun))]
    public class TestQcRun : IReportable
    {
        /// <summary>
        /// The name is the only instance value the reportable methods return, as the container id;
        /// the runs read back carry it as their Name.
        /// </summary>
        private readonly string name;
        private readonly long ms1Scans;
        private readonly long ms2Scans;
        private readonly double[] ticRetentionTimes;

        /// <summary>
        /// The TIC times are a params array, so each run can carry a different number of them.
        /// </summary>
        public TestQcRun(string name, long ms1Scans, long ms2Scans, params double[] ticRetentionTimes)
        {
            this.name = name;
            this.ms1Scans = ms1Scans;
            this.ms2Scans = ms2Scans;
            this.ticRetentionTimes = ticRetentionTimes;
        }

        public long MSCount
        {
            // Ids 30 and 31 are the ids the scan counts are written under; the "MsCount" and
            // "MsMsCount" names are the keys the tests read them back by.
            [QcValue(30, QcValueType.ProgenesisIdentification, false, "MsCount")]
            get { return ms1Scans; }
        }

        public long MSMSCount
        {
            [QcValue(31, QcValueType.ProgenesisIdentification, false, "MsMsCount")]
            get { return ms2Scans; }
        }

        public double[] TIC_RT_MS1
        {
            // The third attribute argument is true only on this array-valued property, and this
            // value has no name argument.
            [QcValue(51, QcValueType.ProgenesisIdentification, true, null)]
            get { return ticRetentionTimes; }
        }

        /// <summary>
        /// No child reportables and no parent, so the writer sees a single flat run.
        /// </summary>
        public List<object> getChildren(ReportableConsumer consumer)
        {
            return null;
        }

        public object getReportableParent()
        {
            return null;
        }

        public bool showInReport(ReportableConsumer consumer)
        {
            return true;
        }

        public bool isVisibleInCurrentVersion(int softwareVersion, ReportableConsumer consumer)
        {
            return true;
        }

        public bool allowGrouping(ReportableConsumer consumer)
        {
            return false;
        }

        public string getReportableContainerId(ReportableConsumer consumer)
        {
            return name;
        }

        public Dictionary<string, string> getMetaInfo()
        {
            return null;
        }

        public void preApplyFilter(IValidateReportableFilter filters)
        {
        }
    }

    /// <summary>
    /// A dashboard like the search engine's: one node plotting the scan counts.
    /// </summary>
    public class TestQcPerspective : AQCGuiCompiler
    {
        protected override void initialize()
        {
            // Plots the MS1 and MS2 values per run under the generic category.
            Add(QCCategory.generic, new QcXmlKeyValuePair("Scans"), new QCRunBasedLinePlot(new Enum[] { QcEnum.MS1, QcEnum.MS2 }, "Count"));
        }
    }

    /// <summary>
    /// The QC repository in a fresh folder per test, written by QcWriter and shown by the QC page
    /// (QCPanel) in a form under an X display.
    /// </summary>
    [Collection("WinForms")]
    public class QcTests : IDisposable
    {
        /// <summary>
        /// Passed both to GenerateInstrumentID and to GeneratePath, so both runs land under the
        /// same instrument.
        /// </summary>
        private const string INSTRUMENT = "Orbitrap Exploris 480";
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own GUID-named folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "QcTests_" + Guid.NewGuid().ToString("N"));
        private readonly string repository;
        private readonly Form form = new Form();

        public QcTests()
        {
            // Ends in a separator because the code appends "instruments" to it by plain string
            // concatenation.
            repository = Path.Combine(dir, "qc") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Path.Combine(dir, "panels"));
            form.Size = new System.Drawing.Size(1200, 700);
            // As the program starts: the instrument registry of the repository, then the manager.
            InstrumentRegistry.initializeRegistry(repository + "instruments");
            // The panels folder is created before this call and passed to it again in openPanel.
            QCManager.buildInstance(repository, typeof(QcEnum), Path.Combine(dir, "panels"));
        }

        public void Dispose()
        {
            form.Dispose();
            // Deletes everything recursively, including the repository and any report written into
            // it.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Saves two runs of one instrument as the search does (instrument id and folder from
        /// QCMonitorFilePathStrategy), the second acquired a day after the first.
        /// </summary>
        private string[] writeRuns(string userTag = "")
        {
            AQCFilePathStrategy strategy = new QCMonitorFilePathStrategy(MethodType.DDA);
            // Built from serial SN1001 and the model. The first test checks that the files sit
            // under an "instruments/SN1001_" path.
            string instrumentId = strategy.GenerateInstrumentID("SN1001", INSTRUMENT);
            // Different scan counts and TIC lengths let each test tell Run A from Run B by the
            // values read back.
            TestQcRun[] runs = { new TestQcRun("Run A", 1200, 5400, 0.5, 1.5, 2.5), new TestQcRun("Run B", 1100, 5000, 0.5, 1.0) };
            for (int i = 0; i < runs.Length; i++)
            {
                // Day 1 + i gives March 1 for Run A and March 2 for Run B at 09:30. The export
                // test checks the March 2 date.
                DateTime acquired = new DateTime(2024, 3, 1 + i, 9, 30, 0);
                string path = strategy.GeneratePath(instrumentId, INSTRUMENT, acquired);
                // saveQcData must return true for each run. Each run gets its own id string and
                // file name.
                Assert.True(new QcWriter(SoftwareVersionType.COMET, path).saveQcData(runs[i], "63840000000000000" + i, "run" + i, MethodType.DDA, userTag, acquired, typeof(QcEnum), "20240301_093000"));
            }
            // Collects every .qcc file under the instruments folder, subfolders included.
            return Directory.GetFiles(repository + "instruments", "*.qcc", SearchOption.AllDirectories);
        }

        [Fact]
        public void QcValuesOfTwoRunsOfOneInstrumentAreReadBackWithTheirMetricValues()
        {
            string[] files = writeRuns();

            Assert.Equal(2, files.Length);
            Assert.All(files, f => Assert.Contains(Path.Combine("instruments", "SN1001_"), f));
            // Run A is expected first, matching its earlier acquisition date.
            RunData[] runs = RunData.orderRuns(files);
            Assert.Equal(new[] { "Run A", "Run B" }, runs.Select(r => r.Name));
            Assert.Equal(MethodType.DDA, runs[0].Method);

            // The dashboard's names read the values the run writes under its ids.
            QCReader reader = new QCReader("");
            // Requested as MS1, MS2 and RT, yet the asserts also read MsMsCount and R_TIC_RTs.
            // They rely on the returned dictionary answering to those names as well.
            Dictionary<Enum, float[]> first = reader.getSimpleRunValuesByID(new Enum[] { QcEnum.MS1, QcEnum.MS2, QcEnum.RT }, runs[0].File);
            Assert.Equal(new float[] { 1200 }, first[QcEnum.MS1]);
            Assert.Equal(new float[] { 5400 }, first[QcEnum.MsMsCount]);
            Assert.Equal(new float[] { 0.5f, 1.5f, 2.5f }, first[QcEnum.R_TIC_RTs]);
            // The second file is asked for MS1 and read back under MsCount.
            Assert.Equal(new float[] { 1100 }, reader.getSimpleRunValuesByID(new Enum[] { QcEnum.MS1 }, runs[1].File)[QcEnum.MsCount]);
        }

        [Fact]
        public void OlderQcFilesAreReadThroughTheirEnumTableAndDeprecatedKeys()
        {
            // Written when the metrics stood in another order: ids are positions in <enum>.
            string file = Path.Combine(dir, "old.xml");
            // Each v id is a position in the enum list, so id 2 is MsCount. Its "7|9" holds two
            // values.
            File.WriteAllText(file, "<Run id=\"old\"><usertag/><enum>MsMsCount|EG_IsIdentifiedEndogenous|MsCount</enum>"
                + "<v id=\"0\">5</v><v id=\"1\">3</v><v id=\"2\">7|9</v></Run>");

            // EG_isIdentifiedReference is requested, while the file names
            // EG_IsIdentifiedEndogenous at position 1. The assert on value 3 shows the old key
            // resolving to the new one.
            Dictionary<Enum, float[]> values = new QCReader("").getSimpleRunValuesByID(new Enum[] { QcEnum.MsCount, QcEnum.MsMsCount, QcEnum.EG_isIdentifiedReference }, file);

            Assert.Equal(new float[] { 7, 9 }, values[QcEnum.MsCount]);
            Assert.Equal(new float[] { 5 }, values[QcEnum.MsMsCount]);
            Assert.Equal(new float[] { 3 }, values[QcEnum.EG_isIdentifiedReference]);
        }

        [Fact]
        public void InstrumentAddedThroughTheManagerIsRegisteredRenamedAndShownInTheTree()
        {
            // The panel is open before the instrument is added, so the tree must pick the new
            // instrument up.
            QCPanel panel = openPanel();
            QCManager.getInstance().addInstrument("SN7", "Orbitrap A");
            Assert.Equal("Orbitrap A", InstrumentRegistry.getInstance().getInstrumentUserName("SN7"));
            // The instrument folder is named by serial, not by user name.
            Assert.True(Directory.Exists(Path.Combine(repository + "instruments", "SN7")));

            // Focusing the page is what starts the tree filling, so the node only appears after
            // waitFor pumps events.
            panel.SetFocus();
            QCFileSystemTree tree = All(panel).OfType<QCFileSystemTree>().Single();
            waitFor(() => tree.Nodes.OfType<InstrumentNode>().Any());
            InstrumentNode node = tree.Nodes.OfType<InstrumentNode>().Single();
            Assert.Equal("Orbitrap A", node.Text);

            // An inline rename keeps the folder and stores the name in the registry file.
            Assert.True(node.Rename("Orbitrap B"));
            Assert.True(Directory.Exists(Path.Combine(repository + "instruments", "SN7")));
            // Re-initializing reloads the registry from disk, so the next assert reads the stored
            // name, not the in-memory one.
            InstrumentRegistry.initializeRegistry(repository + "instruments");
            Assert.Equal("Orbitrap B", InstrumentRegistry.getInstance().getInstrumentUserName("SN7"));
        }

        [Fact]
        public void QcReportExportWithoutPanelWritesOneRowPerRunWithTheSelectedMetricValues()
        {
            writeRuns();
            QCPanel panel = openPanel();
            QCFileSystemTree tree = loadHistory(panel);
            tree.SelectedNode = tree.Nodes[0];

            string output = Path.Combine(dir, "report.xls");
            MainWindowFixture.createDesktop();
            // Armed before the click, because the click opens a modal dialog and only returns once
            // the dialog closes.
            answerNextDialog(dialog =>
            {
                // The combo box whose text starts with "QcData_" receives the target path, so the
                // report is written into the test folder.
                All(dialog).OfType<ComboBox>().Single(c => c.Text.StartsWith("QcData_")).Text = output;
                All(dialog).OfType<Button>().Single(b => b.Text.Replace("&", "") == "Save").PerformClick();
            });
            click(All(panel).OfType<LinkLabel>().Single(l => l.Text == "Export QC Report..."));

            string[] lines = null;
            // Waits for the header plus one row per run. readLines returns null while the file is
            // missing or still locked.
            waitFor(() => (lines = readLines(output)) != null && lines.Length == 3);
            Assert.Equal("Run\tAnalysis Date\tAcquisition Date\tPeptide Id\tMS Count\tMS/MS Count", lines[0]);
            // Columns 1 and 2, the analysis and acquisition dates, are dropped. The empty cell is
            // the Peptide Id, which these runs do not write.
            Assert.Equal(new[] { "Run A", "", "1200", "5400" }, lines[1].Split('\t').Where((c, i) => i == 0 || i > 2));
            Assert.Equal(new[] { "Run B", "", "1100", "5000" }, lines[2].Split('\t').Where((c, i) => i == 0 || i > 2));
            Assert.Equal(new DateTime(2024, 3, 2, 9, 30, 0), DateTime.Parse(lines[2].Split('\t')[2]));
        }

        [Fact]
        public void AQcFileThatCannotBeReadIsLeftInTheRepository()
        {
            string file = Path.Combine(dir, "broken.qcc");
            File.WriteAllText(file, "<Run id=\"plain text, not gzip\"/>");

            // The reader returns null for the unreadable file rather than throwing, and leaves the
            // file in place.
            Assert.Null(new QCReader("").getRunData(file));
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void AnAssayEndingInAnEmptyValueKeepsTheNextAssayApart()
        {
            // Written without indentation, so the empty value is followed by the assay's end.
            string file = Path.Combine(dir, "assays.xml");
            // The self-closed value of id 1 is followed at once by the end of assay A. Assay B's
            // value 5 must not be taken into A.
            File.WriteAllText(file, "<Run id=\"r\"><enum>MsCount|MsMsCount</enum><QcAssay id=\"A\"><v id=\"0\">1</v><v id=\"1\"/></QcAssay>"
                + "<QcAssay id=\"B\"><v id=\"0\">5</v></QcAssay></Run>");
            QCReader reader = new QCReader("");

            Dictionary<string, QualityControl.QcPanels.QcKitPeptide> panel = new Dictionary<string, QualityControl.QcPanels.QcKitPeptide> { { "A", new QualityControl.QcPanels.QcKitPeptide("A") } };
            // Only assay A is in the panel dictionary, so the expected 1 is A's value and not B's
            // 5.
            Assert.Equal(new float[] { 1 }, reader.getSimpleValuesByID(new Enum[] { QcEnum.MsCount }, file, panel)[QcEnum.MsCount]);
            QCAssay assay = reader.getQCAssayEntries(file, new HashSet<string> { "A" }).Single();
            Assert.Equal("1", assay.Values[QcEnum.MsCount].ToString());
        }

        [Fact]
        public void UserTagEditRewritesTheTagOfTheRunFile()
        {
            // The first tag is longer than the replacement, so the assert below shows that no
            // trailing text of the old tag survives the rewrite.
            writeRuns("a first tag that is longer than the new one");
            QCPanel panel = openPanel();
            QCFileSystemTree tree = loadHistory(panel);
            // historyNodes sorts by acquisition date, so this is Run A.
            HistoryEntryNode run = historyNodes(tree).First();
            tree.SelectedNode = run;

            answerNextDialog(dialog =>
            {
                All(dialog).OfType<RadTextBox>().Single().Text = "new tag";
                click(All(dialog).OfType<LinkLabel>().Single(l => l.Text == "OK"));
            });
            // The dialog answer is armed first, since this click blocks in the modal dialog.
            tree.getFileContextMenu().Items.OfType<VersionedMenuItem>().Single(i => i.Text == "Edit User Tag").PerformClick();

            Assert.Equal("new tag", new QCReader("").getRunData(run.File).Tag);
            // The metric value still reads back as 1200 after the tag rewrite.
            Assert.Equal(1200, new QCReader("").getSimpleRunValuesByID(new Enum[] { QcEnum.MS1 }, run.File)[QcEnum.MS1].Single());
        }

        /// <summary>
        /// The QC page as the main window builds it: panel-free QC with the panels folder.
        /// </summary>
        private QCPanel openPanel()
        {
            QCPanel panel = new QCPanel(SoftwareVersionType.COMET, repository, new TestQcPerspective(), typeof(QcEnum), null, true, Path.Combine(dir, "panels"));
            panel.Dock = DockStyle.Fill;
            form.Controls.Add(panel);
            form.Show();
            return panel;
        }

        /// <summary>
        /// Focuses the page and waits until both runs are read and shown in the history tree.
        /// </summary>
        private QCFileSystemTree loadHistory(QCPanel panel)
        {
            panel.SetFocus();
            QCFileSystemTree tree = All(panel).OfType<QCFileSystemTree>().Single();
            // Both runs must be visible and carry an acquisition date before the tree is used.
            waitFor(() => historyNodes(tree).Count(n => n.Visible && n.AquisitionDate != null) == 2);
            return tree;
        }

        private static List<HistoryEntryNode> historyNodes(QCFileSystemTree tree)
        {
            List<HistoryEntryNode> nodes = new List<HistoryEntryNode>();
            // Declared as null first so the lambda can refer to itself and recurse into child
            // nodes.
            Action<RadTreeNode> walk = null;
            walk = node =>
            {
                if (node is HistoryEntryNode)
                {
                    nodes.Add((HistoryEntryNode)node);
                }
                foreach (RadTreeNode child in node.Nodes)
                {
                    walk(child);
                }
            };
            foreach (RadTreeNode node in tree.Nodes)
            {
                walk(node);
            }
            // Nodes are gathered depth-first and then sorted by acquisition date, oldest first.
            return nodes.OrderBy(n => n.AquisitionDate).ToList();
        }

        private static string[] readLines(string file)
        {
            try
            {
                return File.Exists(file) ? File.ReadAllLines(file) : null;
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>
        /// Answers the next modal dialog the page opens, from a timer of the dialog's loop.
        /// </summary>
        private static void answerNextDialog(Action<Form> answer)
        {
            // A WinForms timer ticks on the UI thread's message loop, which the modal dialog's own
            // loop keeps pumping.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (dialog != null)
                {
                    // Stopped and disposed before answering, so each call answers exactly one
                    // dialog.
                    timer.Stop();
                    timer.Dispose();
                    answer(dialog);
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Yields every descendant control depth-first, each parent before its children.
        /// </summary>
        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                {
                    yield return grandChild;
                }
            }
        }

        private static void click(Control control)
        {
            // Control.OnClick is protected, so it is invoked by reflection; DoEvents then
            // processes the messages the click posted.
            typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(control, new object[] { EventArgs.Empty });
            Application.DoEvents();
        }

        private static void waitFor(Func<bool> condition)
        {
            // Polls for up to 20 seconds, pumping events between checks.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // The condition is checked once more so a timeout fails the test.
            Assert.True(condition());
        }
    }
}
