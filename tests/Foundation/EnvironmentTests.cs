/*
 * Checks environment helpers: number parsing and time stamps that hold under a non-English
 * culture, experiment temp folders and their clearing, enum display names and the order of edition
 * values, and XML readers given an absent file. The tests that change per-thread or per-process
 * state (the current culture, the temp root) restore it in a finally block.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using EnvironmentVariables;
using Xunit;

namespace Tests.Foundation
{
    public class EnvironmentTests
    {
        [Fact]
        public void NumbersAndTimeStampsParseWhateverTheCulture()
        {
            // The culture belongs to this thread, so it is saved here and put back in finally;
            // otherwise later tests on the thread would run with a comma decimal separator.
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            // This culture uses a comma as its decimal separator, so the next assertions show that
            // SafeParse reads both "1.5" and a padded "1,5" as one and a half.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(1.5, Util.SafeParse("1.5"));
                Assert.Equal(1.5, Util.SafeParse(" 1,5 "));
                // Text that is not a number throws instead of yielding a default value.
                Assert.Throws<FormatException>(() => Util.SafeParse("x"));

                double value;
                // The boolean decides whether NaN counts as a result: false rejects it, true
                // accepts it and sets the value to NaN.
                Assert.False(Util.TrySafeParse("NaN", false, out value));
                Assert.True(Util.TrySafeParse("NaN", true, out value));
                Assert.True(double.IsNaN(value));
                // Even with NaN allowed, a number followed by other text fails, so the whole
                // string must parse.
                Assert.False(Util.TrySafeParse("1.5|2", true, out value));

                // Kit versions are named by time stamps and read back from them.
                DateTime date = new DateTime(2016, 12, 6, 8, 59, 31);
                // The stamp has a fixed length of 15, and parsing it must give back the same
                // DateTime, which holds here because the date has no fractional seconds.
                string stamp = Util.getTimeStampString(date);
                Assert.Equal(15, stamp.Length);
                Assert.Equal(date, Util.parseDateTimeStampString(stamp));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = old;
            }
        }

        [Fact]
        public void ExperimentTempFoldersLieUnderTheTempDirAndAreCleared()
        {
            // A GUID in the folder name keeps each run apart from other runs and from leftovers.
            string root = Path.Combine(Path.GetTempPath(), "EnvironmentTests_" + Guid.NewGuid().ToString("N"));
            // Points the utility's temp root at the new folder; it is reset to null in finally
            // before the folder is deleted.
            SearchEngineEnvironmentUtil.Util.setTempDir(root);
            try
            {
                // The folder returned for this name must already exist, or the file write below
                // would throw.
                string experimentDir = SearchEngineEnvironmentUtil.Util.getTempDir("20161206_085931_exp");
                File.WriteAllText(Path.Combine(experimentDir, "bucket"), "x");
                Assert.StartsWith(root, experimentDir);

                // This process is the only instance of the test host: the start clears for it.
                Assert.Equal(1, Util.getRunningInstances(true));
                // Clearing empties the root but keeps it, as the next two assertions check.
                SearchEngineEnvironmentUtil.Util.clearTemp();

                Assert.True(Directory.Exists(root));
                Assert.Empty(Directory.GetFileSystemEntries(root));
            }
            finally
            {
                SearchEngineEnvironmentUtil.Util.setTempDir(null);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void EnumSpellingsShareOneValueAndDisplayName()
        {
            // Two member names with the same value compare equal, so the display name follows the
            // value; it is reachable both as an extension call and as a static call.
            Assert.Equal(EnumMassSpecFileTypes.Thermo, EnumMassSpecFileTypes.RAW_FILE);
            Assert.Equal("Thermo", EnumMassSpecFileTypes.RAW_FILE.GetDisplayName());
            Assert.Equal("ABSciex", EnumPropertyDisplayName.GetDisplayName(EnumMassSpecFileTypes.WIFF_FILE));

            // Gated features show when the edition is at least their minimum.
            Assert.True(SearchEngineEnvironmentUtil.Util.SOFTWAREVERSION >= SoftwareVersionType.Quantify_Light);
            // These comparisons rely on the enum's numeric order: the running edition lies at or
            // above Quantify_Light and below Admin and ZEN.
            Assert.True(SearchEngineEnvironmentUtil.Util.SOFTWAREVERSION < SoftwareVersionType.Admin);
            Assert.True(SearchEngineEnvironmentUtil.Util.SOFTWAREVERSION < SoftwareVersionType.ZEN);
            Assert.True(SoftwareVersionType.None < SoftwareVersionType.All);
            Assert.True(SoftwareVersionType.All < SoftwareVersionType.DEMO);
        }

        [Fact]
        public void XmlFileThatIsMissingReadsAsNoRules()
        {
            // A random name under the temp path, so the file is absent.
            string missing = Path.Combine(Path.GetTempPath(), "EnvironmentTests_" + Guid.NewGuid().ToString("N") + ".xml");

            // The readers answer null for a file they cannot read.
            Assert.Null(new DataLayer.XML.FastaRulesHandler(missing).readFastaRulesXML());
            Assert.Null(new DataLayer.XML.ProfileRegistryHandler(missing).readProfileRegistry());
        }
    }
}
