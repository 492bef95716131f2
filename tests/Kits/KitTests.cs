/*
 * Builds kit files from rows and metadata, reads their rows back through the kit's reader,
 * switches the active version through the version picker form and checks that a gene annotation
 * whose file was deleted cannot be attached. xUnit creates a new class instance for each test, so
 * the constructor gives every test its own temp folder and Dispose deletes it recursively.
 * readRows turns the active version into header-keyed rows, and the tests compare those rows with
 * what rows() produced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GuiTemplates;
using KitFileManagerFileSystemTree;
using KitFilePackageManagement;
using ProteomicsTools.Data.TransitionMeasurement;
using ProteomicsTools.TransferObjects;
using ReaderInterface;
using Telerik.WinControls.UI;
using Xunit;

namespace Tests.Kits
{
    /// <summary>
    /// The versioned, encrypted .kit files of 008 and the version picker of 007.
    /// </summary>
    [Collection("WinForms")]
    public class KitTests : IDisposable
    {
        /// <summary>
        /// Each instance gets its own GUID-named folder, so tests never share kit files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "KitTests_" + Guid.NewGuid().ToString("N"));

        public KitTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Row i gets precursor m/z 400.5 + i and protein "P" + i; the second peptide, for example,
        /// gets 401.5 and "P1", which the first test checks.
        /// </summary>
        private static List<Dictionary<EnumMTFKeys, object>> rows(params string[] peptides)
        {
            return peptides.Select((p, i) => new Dictionary<EnumMTFKeys, object>
            {
                { EnumMTFKeys.PEPTIDES, p },
                { EnumMTFKeys.PRECURSORMZ, 400.5 + i },
                { EnumMTFKeys.PROTEIN, "P" + i }
            }).ToList();
        }

        /// <summary>
        /// The rows of the kit's active version, each as column name to cell.
        /// </summary>
        private static List<Dictionary<string, string>> readRows(KitFileManager kit)
        {
            IReader reader = kit.getKitReader();
            // The first line holds the column names, split on the kit's separator; the names match
            // the EnumMTFKeys member names, such as "PEPTIDES".
            string[] header = reader.ReadLine().Split(KitFileManager.KITSEPARATOR);
            List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] cells = line.Split(KitFileManager.KITSEPARATOR);
                // Cells are matched to column names by position, so a row with fewer cells than
                // the header would throw an index error.
                result.Add(header.Select((h, i) => new KeyValuePair<string, string>(h, cells[i])).ToDictionary(x => x.Key, x => x.Value));
            }
            // The reader is closed only after every line has been read; an exception in the loop
            // would leave it open.
            reader.Close();
            return result;
        }

        [Fact]
        public void KitReadsBackItsRowsAndMeta()
        {
            string path = Path.Combine(folder, "panel.kit");
            Dictionary<string, string> meta = new Dictionary<string, string> { { KitFileManager.NAME, "Liver panel" }, { KitFileManager.COMMENT, "first draft" } };
            KitFileManager.build(rows("PEPTIDEK", "SAMPLER"), meta, path);

            Assert.True(KitFileManager.isValidKit(path));
            KitFileManager kit = new KitFileManager(path);
            Assert.Equal("Liver panel", kit.getKitName());
            Assert.Equal("first draft", kit.getComment());
            List<Dictionary<string, string>> read = readRows(kit);
            Assert.Equal(new[] { "PEPTIDEK", "SAMPLER" }, read.Select(r => r["PEPTIDES"]).ToArray());
            // Parsed with the invariant culture, so the kit is expected to store the number with a
            // point as its decimal separator.
            Assert.Equal(401.5, double.Parse(read[1]["PRECURSORMZ"], System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal("P1", read[1]["PROTEIN"]);
        }

        [Fact]
        public void VersionPickerSetsTheFactoryVersionAndTheNewerOneLoadsBack()
        {
            string path = Path.Combine(folder, "panel.kit");
            KitFileManager kit = KitFileManager.build(rows("PEPTIDEK", "SAMPLER"), new Dictionary<string, string> { { KitFileManager.NAME, "Panel" } }, path);
            // The version written by build is marked as the factory version before the update adds
            // a third row as a newer version.
            kit.setThisVersionAsFactoryVersion();
            string factoryVersion = kit.getFactoryVersionId();
            kit.update(rows("PEPTIDEK", "SAMPLER", "NEWONER"), null);
            kit.save();

            kit = new KitFileManager(path);
            // After reopening, the selected version is the newer one, which holds three rows.
            string latestVersion = kit.getSelectedVersion();
            Assert.Equal(3, readRows(kit).Count);

            // The picker offers the factory version and the newer ones; setting one saves it.
            using (SetKitVersionFrom form = new SetKitVersionFrom(kit))
            {
                RadDropDownList versions = form.Controls.OfType<RadDropDownList>().Single();
                // The picker offers the factory version first and then the latest one.
                Assert.Equal(new[] { factoryVersion, latestVersion }, versions.Items.Select(i => (string)i.Value).ToArray());
                versions.SelectedItem = versions.Items[0];
                LinkLabelTemplate setVersionLink = form.Controls.OfType<LinkLabelTemplate>().Single();
                Assert.True(setVersionLink.Enabled);
                // OnClick is protected, so reflection raises the click; this applies the chosen
                // version and saves it to the file.
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(setVersionLink, new object[] { EventArgs.Empty });
            }

            // Reopening shows that the choice was written to disk and did not stay only in memory.
            kit = new KitFileManager(path);
            Assert.Equal(factoryVersion, kit.getSelectedVersion());
            Assert.Equal(new[] { "PEPTIDEK", "SAMPLER" }, readRows(kit).Select(r => r["PEPTIDES"]).ToArray());
            // Three versions stay stored in the file, although the picker offered only two.
            Assert.Equal(3, kit.getKitVersions().Length);
            // loadVersion reads another stored version, showing that selecting the factory version
            // kept the newer rows.
            Assert.Equal(3, readRows(kit.loadVersion(latestVersion)).Count);
        }

        [Fact]
        public void GeneAnnotationWhoseFileIsGoneFailsToAttachWithTheMissingFile()
        {
            string table = Path.Combine(folder, "annotation.txt");
            // A header line and two rows of protein, term and namespace, read with a tab separator
            // and column indices 0, 1 and 2.
            File.WriteAllLines(table, new[] { "protein\tterm\tnamespace", "P0\tnucleus\tC", "P1\tkinase activity\tF" });
            string annotationPath = Path.Combine(folder, "annotation" + ManagedGeneAnnotationFile.GENEANNOTATIONFILEEXTENSION);
            ManagedGeneAnnotationFile.CreateFromGeneric(table, '\t', 0, 1, 2).saveAs(annotationPath);
            ManagedGeneAnnotationFile annotation = ManagedGeneAnnotationFile.load(annotationPath, true);
            // The annotation stays loaded in memory after its file is deleted.
            File.Delete(annotationPath);
            KitFileManager kit = KitFileManager.build(rows("PEPTIDEK"), new Dictionary<string, string> { { KitFileManager.NAME, "Panel" } }, Path.Combine(folder, "panel.kit"));

            // Attaching it throws FileNotFoundException, so setGeneAnnotationData needs the file
            // on disk and not only the loaded object.
            Assert.Throws<FileNotFoundException>(() => kit.setGeneAnnotationData(new[] { annotation }));
        }
    }
}
