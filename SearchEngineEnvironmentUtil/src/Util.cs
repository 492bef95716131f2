using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using EnvironmentVariables;

namespace SearchEngineEnvironmentUtil
{
    /// <summary>
    /// The search engine's folders and version. Every folder lies under one application-data root
    /// unless the settings point it elsewhere, and is created on first use.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The edition of this program.
        /// </summary>
        public const SoftwareVersionType SOFTWAREVERSION = SoftwareVersionType.COMET;

        /// <summary>
        /// Excel's last row less the header row.
        /// </summary>
        private const int MAXIMUM_REPORT_ROW_COUNT = 1048575;

        private static string tempDir;
        private static string outputDir;
        private static string kitOutputDir;

        public static string getAppDataMainPath()
        {
            return ensure(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SearchEngine"));
        }

        public static string getSettingsPath()
        {
            return ensure(Path.Combine(getAppDataMainPath(), "settings"));
        }

        public static string getDataDirPath()
        {
            return ensure(Path.Combine(getAppDataMainPath(), "data"));
        }

        public static string getLogDirPath()
        {
            return ensure(Path.Combine(getAppDataMainPath(), "logs"));
        }

        /// <summary>
        /// Ends with a folder separator: callers append names to it.
        /// </summary>
        public static string getDefaultQCRepositoryPath()
        {
            string path = ensure(Path.Combine(getAppDataMainPath(), "qc"));
            ensure(Path.Combine(path, "instruments"));
            return path + Path.DirectorySeparatorChar;
        }

        public static string getPanelsDirPath()
        {
            return ensure(Path.Combine(getAppDataMainPath(), "panels"));
        }

        public static string getReportSchemaDirPath()
        {
            return ensure(Path.Combine(getAppDataMainPath(), "report_schemas"));
        }

        /// <summary>
        /// The file of the modification repository (ModificationManager).
        /// </summary>
        public static string getModificationsRepositoryPath()
        {
            return Path.Combine(ensure(Path.Combine(getAppDataMainPath(), "modifications")), "modifications.db");
        }

        public static string getModificationsXMLPath()
        {
            return Path.Combine(ensure(Path.Combine(getAppDataMainPath(), "modifications")), "modifications.xml");
        }

        public static StreamReader getModificationReader()
        {
            return new StreamReader(getModificationsXMLPath());
        }

        public static string getManagedFastaPath()
        {
            return ensure(Path.Combine(getAppDataMainPath(), "fasta"));
        }

        public static string getFastaRuleDBPath()
        {
            return Path.Combine(getManagedFastaPath(), "fasta_rules.xml");
        }

        public static string getGenesisPath()
        {
            return ensure(Path.Combine(getAppDataMainPath(), "genesis"));
        }

        /// <summary>
        /// Ends with a folder separator: callers append file names to it.
        /// </summary>
        public static string getSoftwareUpdatesPath()
        {
            return ensure(Path.Combine(getAppDataMainPath(), "updates")) + Path.DirectorySeparatorChar;
        }

        public static void setTempDir(string dir)
        {
            tempDir = dir;
        }

        public static string getTempDir()
        {
            return ensure(tempDir ?? Path.Combine(getAppDataMainPath(), "temp"));
        }

        /// <summary>
        /// The experiment's own temp folder.
        /// </summary>
        public static string getTempDir(string experimentName)
        {
            return ensure(Path.Combine(getTempDir(), experimentName));
        }

        public static void setOutputDir(string dir)
        {
            outputDir = dir;
        }

        public static string getOutputDir()
        {
            return ensure(outputDir ?? Path.Combine(getAppDataMainPath(), "output"));
        }

        /// <summary>
        /// The experiment's own output folder.
        /// </summary>
        public static string getOutputDir(string experimentName)
        {
            return ensure(Path.Combine(getOutputDir(), experimentName));
        }

        public static void setKitOutputDir(string dir)
        {
            kitOutputDir = dir;
        }

        public static string getKitOutputDir()
        {
            return ensure(kitOutputDir ?? Path.Combine(getAppDataMainPath(), "kits"));
        }

        /// <summary>
        /// Deletes everything in the temp folder.
        /// </summary>
        public static void clearTemp()
        {
            clear(getTempDir());
        }

        /// <summary>
        /// Deletes everything in the output folder.
        /// </summary>
        public static void clearOutput()
        {
            clear(getOutputDir());
        }

        public static bool IsDeveloperMode()
        {
            return Debugger.IsAttached;
        }

        public static int getMaximumReportRowCount()
        {
            return MAXIMUM_REPORT_ROW_COUNT;
        }

        public static string getFileNameFromPath(string path)
        {
            return FileUtil.getFileName(path.Replace('\\', '/'), false);
        }

        /// <summary>
        /// The program's version: major.minor for display, else all four numbers.
        /// </summary>
        public static string getMainExecutableVersion(bool displayName)
        {
            Version v = getVersion();
            return displayName ? v.ToString(2) : v.ToString();
        }

        /// <summary>
        /// The whole version, with the process architecture when asked.
        /// </summary>
        public static string getFullExecuteableVersion(bool withArchitecture)
        {
            string version = "Version " + getVersion();
            return withArchitecture ? version + (Environment.Is64BitProcess ? " (64 bit)" : " (32 bit)") : version;
        }

        /// <summary>
        /// COMET shares its value with other editions, so its name is given, not the enum's.
        /// </summary>
        public static string getSoftwareID(SoftwareVersionType version)
        {
            return "SearchEngine_" + (version == SoftwareVersionType.COMET ? nameof(SoftwareVersionType.COMET) : version.ToString());
        }

        private static Version getVersion()
        {
            Assembly assembly = Assembly.GetEntryAssembly() ?? typeof(Util).Assembly;
            return assembly.GetName().Version;
        }

        private static string ensure(string dir)
        {
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static void clear(string dir)
        {
            foreach (string file in Directory.GetFiles(dir))
            {
                File.Delete(file);
            }
            foreach (string sub in Directory.GetDirectories(dir))
            {
                Directory.Delete(sub, true);
            }
        }
    }
}
