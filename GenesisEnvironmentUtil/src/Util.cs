using System;
using System.IO;
using System.Reflection;
using EnvironmentVariables;
using MessageLoggerNS;

namespace GenesisEnvironmentUtil
{
    /// <summary>
    /// The library-generation side's folders, version, bit flags and constants. The folders lie
    /// under the user path that the starting program sets, and are created on first use.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The edition of the library generation.
        /// </summary>
        public const SoftwareVersionType SOFTWAREVERSION = SoftwareVersionType.AGENT_V9;

        /// <summary>
        /// Separates the modification titles within a molecule id.
        /// </summary>
        public const char MID_MOD_SEPARATOR = '|';

        /// <summary>
        /// The largest accepted gap between a fragment's measured and theoretical m/z, in ppm.
        /// </summary>
        public const double FRAGMENT_DELTA_MZ_PPM_TOLERANCE = 50;

        /// <summary>
        /// Defaults of the iRT calibration settings: the fewest reference peptides for a linear
        /// regression, the fewest and the most peptides for a segmented one.
        /// </summary>
        public const int DEFAULT_LINEAR_REFERENCE_MIN_PEPTIDE_COUNT = 5;
        public const int DEFAULT_LOCAL_REFERENCE_MIN_PEPTIDE_COUNT = 100;
        public const int DEFAULT_LOCAL_REFRERENCE_MAX_PEPTIDE_COUNT = 1000;

        /// <summary>
        /// The name and release the library generation stamps on the libraries it writes.
        /// </summary>
        public const string APPLICATIONNAME = "Genesis";
        public const string RELEASENAME = "Library Generation";

        /// <summary>
        /// A run with no more reference peptides than this has no iRT calibration.
        /// </summary>
        public const int MINIMUM_REFERENCE_PEPTIDE_COUNT = 2;

        /// <summary>
        /// Joins the lines of an experiment's log in the library's metadata, where a value must
        /// stay on one line.
        /// </summary>
        public const string LOG_LINE_SEPARATOR = "\u001E";

        public const string RUN_IRT_NOTFOUND_MESSAGE = "Too few iRT reference peptides were found in run {0}; the run is left out.";
        public const string EXPERIMENT_IRT_NOTFOUND_MESSAGE = "Too few iRT reference peptides were found in every run; the experiment is aborted.";
        public const string MERGED_PROTEINGROUPCOUNT_MESSAGE = "The protein groups of a merged library are counted over the merged entries.";

        public const string MOD_NOTFOUND_MESSAGE = "The modification {0} is not known; its precursors are left out.";

        public const string HardDriveSpaceLowMessage = "The hard drive holding the temporary folder is running out of space.";

        private static string genesisUserPath;
        private static string tempDir;
        private static string specLibKitBenchmarkFilePath;

        public static void setGenesisUserPath(string path)
        {
            genesisUserPath = path;
        }

        public static string getGenesisUserPath()
        {
            return ensure(genesisUserPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Genesis"));
        }

        /// <summary>
        /// The program's data folder (digest rules), shared with the search.
        /// </summary>
        public static string getDataDirPath()
        {
            return SearchEngineEnvironmentUtil.Util.getDataDirPath();
        }

        /// <summary>
        /// The program's report schema folder, where the report perspective saves its schemas.
        /// </summary>
        public static string getReportSchemaDirPath()
        {
            return SearchEngineEnvironmentUtil.Util.getReportSchemaDirPath();
        }

        /// <summary>
        /// The managed protein databases and their header parsing rules, shared with the search.
        /// </summary>
        public static string getFastaDBDirPath()
        {
            return SearchEngineEnvironmentUtil.Util.getManagedFastaPath();
        }

        public static string getFastaRuleDBPath()
        {
            return SearchEngineEnvironmentUtil.Util.getFastaRuleDBPath();
        }

        public static void setTempDir(string dir)
        {
            tempDir = dir;
        }

        public static string getTempDir()
        {
            return ensure(tempDir ?? Path.Combine(getGenesisUserPath(), "temp"));
        }

        /// <summary>
        /// The file of one run's regression within the experiment's temp folder.
        /// </summary>
        public static string getRunRegressionFilePath(string experimentTempFolder, string regressionId, string runId)
        {
            string dir = ensure(Path.Combine(getTempDir(), experimentTempFolder, "regressions"));
            return Path.Combine(dir, regressionId + "_" + runId + ".reg");
        }

        public static string getCalibrationManagerPath()
        {
            return Path.Combine(ensure(Path.Combine(getGenesisUserPath(), "calibration")), "calibration.xml");
        }

        /// <summary>
        /// Where a library is written while it is made; it is finalized and moved from here.
        /// </summary>
        public static string getTempSpectralLibraryPath()
        {
            return Path.Combine(getTempDir(), "speclib_in_progress.kit");
        }

        /// <summary>
        /// The folder of the finished libraries.
        /// </summary>
        public static string getSpectralLibraryPath()
        {
            return ensure(Path.Combine(getGenesisUserPath(), "libraries"));
        }

        /// <summary>
        /// The folder of the reference kits (peptides with their iRT) that calibrate retention
        /// times.
        /// </summary>
        public static string getReferenceDir()
        {
            return ensure(Path.Combine(getGenesisUserPath(), "reference"));
        }

        /// <summary>
        /// The folder of the kits searched in a run's raw file when its results hold too few
        /// reference peptides.
        /// </summary>
        public static string getSearchKitsDir()
        {
            return ensure(Path.Combine(getGenesisUserPath(), "searchkits"));
        }

        /// <summary>
        /// The major, minor and build numbers of the program's version.
        /// </summary>
        public static void getVersionTokens(ref string majorVersion, ref string minorVersion, ref string build)
        {
            Version v = (Assembly.GetEntryAssembly() ?? typeof(Util).Assembly).GetName().Version;
            majorVersion = v.Major.ToString();
            minorVersion = v.Minor.ToString();
            build = v.Build.ToString();
        }

        public static void setSpecLibKitBenchmarkFilePath(string path)
        {
            specLibKitBenchmarkFilePath = path;
        }

        public static string getSpecLibKitBenchmarkFilePath()
        {
            return specLibKitBenchmarkFilePath;
        }

        /// <summary>
        /// True when the drive of the temp folder has less than the given number of gigabytes free.
        /// </summary>
        public static bool isHDDSpaceCritical(double minimumFreeGigabytes)
        {
            DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(getTempDir())));
            return drive.AvailableFreeSpace / (1024.0 * 1024.0 * 1024.0) < minimumFreeGigabytes;
        }

        /// <summary>
        /// The level down to which the experiment log shows messages.
        /// </summary>
        public static ErrorLevel getErrorLevel()
        {
            return ErrorLevel.INFO;
        }

        public static string getArchitecture()
        {
            return Environment.Is64BitProcess ? "x64" : "x86";
        }

        /// <summary>
        /// The whole version, with the process architecture when asked.
        /// </summary>
        public static string getFullExecuteableVersion(bool withArchitecture)
        {
            Version v = (Assembly.GetEntryAssembly() ?? typeof(Util).Assembly).GetName().Version;
            return "Version " + v + (withArchitecture ? " (" + getArchitecture() + ")" : "");
        }

        /// <summary>
        /// Reads bit number position of the flag byte.
        /// </summary>
        public static bool getBSP1Flag(int position, byte bitSet)
        {
            return (bitSet & (1 << position)) != 0;
        }

        /// <summary>
        /// Sets or clears bit number position of the flag byte.
        /// </summary>
        public static void setBSP1Flag(bool value, int position, ref byte bitSet)
        {
            if (value)
            {
                bitSet = (byte)(bitSet | (1 << position));
            }
            else
            {
                bitSet = (byte)(bitSet & ~(1 << position));
            }
        }

        private static string ensure(string dir)
        {
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
