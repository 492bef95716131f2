/*
 * Central, process-wide access point for QC data. It handles instrument registration, encrypted
 * peptide panel files in the repository, mapping between stored values and the configured QC enum,
 * and a cached list of kit files that carry QC information. buildInstance must be called before
 * getInstance and replaces any earlier instance. The panel list is loaded lazily by crawling the
 * panel store paths and cached under a lock. File system watchers on those paths drop the cache
 * and raise QCPanelListRefreshRequested when files change, so the next getAllQCPanels call crawls
 * again.
 */
using CryptoStream_NS;
using EnvironmentVariables;
using KitFilePackageManagement;
using KitFilePackageManagement.FileFormatVersions;
using QualityControl.Enums;
using QualityControl.Properties;
using QualityControl.QCReaderNS;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;

namespace QualityControl
{
    /// <summary>
    /// Event data for a newly created instrument folder: its path and the user-facing instrument
    /// name.
    /// </summary>
    public class InstrumentFolderCreatedArgs : EventArgs
    {
        public string Path { get; set; }
        public string Name { get; set; }
        public InstrumentFolderCreatedArgs(string path, string name)
        {
            Path = path;
            Name = name;
        }
    }

    public class QCManager
    {
        private static QCManager instance = null;
        public static int PlotHistoryLength = 100;

        public event InstrumentFolderCreatedHandler InstrumentFolderCreated;
        public event EventHandler QCPanelListRefreshRequested;

        private object THREAD_LOCK = new object();

        private string repository;
        private string[] qcPanelStore;
        private Type qcEnumType;
        private Enum[] enumValues;
        public bool PanelFreeQC = false;

        /// <summary>
        /// Watchers are created only for store paths that exist at construction. A missing path
        /// leaves a null slot and is never watched.
        /// </summary>
        private QCManager(string qcRepository, string[] qcPanelStore, Type qcEnumType)
        {
            repository = qcRepository;
            this.qcEnumType = qcEnumType;

            // Enum values are kept in value order so parseEnumInt can index them by position;
            // aliases share a value and are kept once.
            enumValues = Enum.GetValues(qcEnumType).Cast<Enum>().Distinct().ToArray();

            this.qcPanelStore = qcPanelStore;

            watcher = new FileSystemWatcher[this.qcPanelStore.Length];

            for (int j = 0; j < qcPanelStore.Length; j++)
            {
                if (Directory.Exists(qcPanelStore[j]))
                {
                    watcher[j] = new FileSystemWatcher(qcPanelStore[j]);
                    watcher[j].EnableRaisingEvents = true;
                    watcher[j].IncludeSubdirectories = true;
                    // Only Changed events are handled, including those in subdirectories.
                    watcher[j].Changed += QCManager_Changed;
                }
            }
        }

        private FileSystemWatcher[] watcher;

        /// <summary>
        /// Runs on a watcher thread. The cache is dropped and the event raised only when a handler
        /// is subscribed. The lock makes the reset wait for any crawl in progress, so the crawl's
        /// result is the one discarded.
        /// </summary>
        private void QCManager_Changed(object sender, System.IO.FileSystemEventArgs e)
        {
            if (QCPanelListRefreshRequested != null)
            {
                lock (THREAD_LOCK)
                    allQCPanels = null;
                QCPanelListRefreshRequested(this, new EventArgs());
            }
        }

        /// <summary>
        /// Throws until buildInstance has been called.
        /// </summary>
        public static QCManager getInstance()
        {
            if (instance == null)
            {
                throw new Exception("Use Build Instance first!");
            }

            return instance;
        }

        /// <summary>
        /// Each call builds a new manager and replaces the shared instance; earlier references keep
        /// the old manager.
        /// </summary>
        public static QCManager buildInstance(string qcRepository, Type enumType, params string[] qcPanelStore)
        {
            instance = new QCManager(qcRepository, qcPanelStore, enumType);
            return instance;
        }

        public void renameInstrument(string serial, string userName)
        {
            InstrumentRegistry.getInstance().renameInstrument(serial, userName);
        }

        public void addInstrument(string serial, string userName)
        {
            // The registry reports whether a folder was created, along with its path.
            // InstrumentFolderCreated fires only when a folder was created and a handler is
            // attached.
            Tuple<bool, string> result = InstrumentRegistry.getInstance().registerInstrument(serial, userName, getInstrumentsPath());
            if (InstrumentFolderCreated != null && result.Item1)
            {
                InstrumentFolderCreated(this, new InstrumentFolderCreatedArgs(result.Item2, userName));
            }
        }

        public string getInstrumentUserName(string serial)
        {
            return InstrumentRegistry.getInstance().getInstrumentUserName(serial);
        }

        /// <summary>
        /// Creates the instruments folder under the repository on first use, so callers get an
        /// existing path.
        /// </summary>
        public string getInstrumentsPath()
        {
            string toret = repository + "/instruments";
            if (!Directory.Exists(toret))
            {
                Directory.CreateDirectory(toret);
            }
            return toret;
        }

        /// <summary>
        /// Writes an encrypted .qcp file in the repository: a fixed header line followed by one
        /// peptide per line. doGetQCPanel uses the same key and vector and skips that header.
        /// </summary>
        public void saveQCPanel(string[] peptides, string fileName)
        {
            CryptoWriter writer = new CryptoWriter(CryptoWriter.getKey(87163), CryptoWriter.getVector(98712), repository + "/" + fileName + ".qcp");
            writer.WriteLine("PICMIDCharge");

            foreach (string s in peptides)
            {
                writer.WriteLine(s);
            }

            writer.Close();
        }

        /// <summary>
        /// The name is used as given, so it must include any file extension.
        /// </summary>
        public string[] getQCPanel(string fileName)
        {
            return doGetQCPanel(repository + "/" + fileName);
        }

        /// <summary>
        /// Looks up by position in the distinct, value-ordered enum values; an index out of range
        /// gives null.
        /// </summary>
        public Enum parseEnumInt(int index)
        {
            if (index >= 0 && index < enumValues.Length)
            {
                return enumValues[index];
            }
            return null;
        }

        /// <summary>
        /// Parses by name and passes the result through DepricatedQCKey.GetEnumKey. Any failure,
        /// including an unknown name, gives null.
        /// </summary>
        public Enum parseEnum(string asString)
        {
            try
            {
                return DepricatedQCKey.GetEnumKey((Enum)Enum.Parse(qcEnumType, asString));
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns the enum's numeric value, or -1 for null; the unboxing requires an int-based
        /// enum. This is the value, not the position that parseEnumInt uses, and the two agree only
        /// when the values run 0, 1, 2 without gaps.
        /// </summary>
        public int getQCEnumIndex(Enum v)
        {
            {
                if (v != null)
                {
                    int res = (Int32)(object)v;
                    return res;
                }
            }
            return -1;
        }

        public static string[] doGetQCPanel(string path)
        {
            // The first line is read and discarded as the header written by saveQCPanel; each
            // later line is one panel entry.
            ReaderInterface.IReader creader = new CryptoReader(CryptoWriter.getKey(87163), CryptoWriter.getVector(98712), path);
            String line = creader.ReadLine();
            List<string> toret = new List<string>();
            while ((line = creader.ReadLine()) != null)
            {
                toret.Add(line);
            }
            creader.Close();
            return toret.ToArray();
        }


        /*************************************************
         *                  
         * QCPanel Handling 
         * 
         *************************************************/

        public class QCPanelFile
        {
            private string _path;
            private string _xmlGuiCode;
            private string _panelName;
            private string _comment;
            private Image _kitIcon;
            private Dictionary<string, QcPanels.QcKitPeptide> _peptides = new Dictionary<string, QcPanels.QcKitPeptide>();

            /// <summary>
            /// Loads all panel data from the kit file at once; Refresh can reload it later.
            /// </summary>
            public QCPanelFile(string file)
            {
                _path = file;
                Refresh();
            }

            public void Refresh()
            {
                KitFileManager manager = new KitFileManager(Path);
                _panelName = manager.getKitName();
                _comment = manager.getComment();
                _kitIcon = manager.getIcon();

                // Only peptides marked Selected are kept, keyed by the string form of their charge
                // attribute, and a later peptide with the same key overwrites an earlier one.
                // Entries already in the dictionary are not removed.
                var qcP = QcPeptideParser.getQcPeptides(manager.getQcPeptideCode());
                for (int i = 0; i < qcP.Count; i++)
                {
                    if (qcP[i].Selected)
                    {
                        this.Peptides[qcP[i][QcPanels.QcKitPeptide.CMID_CHARGE_ATTRIBUTE_KEY].ToString()] = qcP[i];
                    }
                }
                _xmlGuiCode = manager.getQCBuilderXMLCode();
            }

            public string XMLGuiCode {
                get { return _xmlGuiCode; }
            }

            /// <summary>
            /// Resizes the kit's icon to 16 by 16 on each access, and falls back to the built-in
            /// resource icon when the kit has none.
            /// </summary>
            public Image KitIcon {
                get
                {
                    if (_kitIcon != null)
                    {
                        return _kitIcon.Resize(16, 16);
                    }
                    return Resources.IRT_ICO.ToBitmap().Resize(16, 16);
                }
            }
            public string Path {
                get { return _path; }
            }

            public string Comment {
                get { return _comment; }
            }

            public string PanelName {
                get { return _panelName; }
            }

            public Dictionary<string, QcPanels.QcKitPeptide> Peptides {
                get { return _peptides; }
            }
        }

        /// <summary>
        /// Cache of panels keyed by file path; null means it must be rebuilt.
        /// </summary>
        private Dictionary<string, QCPanelFile> allQCPanels;

        /// <summary>
        /// Returns a new list on each call, so callers may change it without touching the cache.
        /// </summary>
        public List<QCPanelFile> getAllQCPanels()
        {
            List<QCPanelFile> toret = new List<QCPanelFile>();
            lock (THREAD_LOCK)
            {
                if (allQCPanels == null)
                {
                    // The dictionary is built locally and assigned at the end, so readers under
                    // the lock never see it half filled. A path found under two stores is loaded
                    // once.
                    var loadedPanels = new Dictionary<string, QCPanelFile>();
                    for (int i = 0; i < qcPanelStore.Length; i++)
                    {
                        string path = qcPanelStore[i];
                        List<string> qcPanels = new List<string>();
                        crawlQCPanels(path, qcPanels);
                        foreach (string file in qcPanels)
                        {
                            if (file != null && !loadedPanels.ContainsKey(file))
                            {
                                loadedPanels[file] = new QCPanelFile(file);
                            }
                        }
                    }
                    allQCPanels = loadedPanels;
                }

                foreach (var value in allQCPanels.Values)
                {
                    toret.Add(value);
                }

            }
            return toret;
        }

        /// <summary>
        /// Recursive walk in which files are checked before subdirectories. Only .kit files
        /// (case-sensitive suffix) that report QC information are added.
        /// </summary>
        private void crawlQCPanels(string path, List<string> qcPanels)
        {
            if (File.Exists(path))
            {
                if (path.EndsWith(".kit"))
                {
                    int i = 0;
                    bool success = false;
                    // A kit file that throws while being opened is retried up to 10 times, 200 ms
                    // apart (about 2 s in all), and is skipped after that. An unsupported file
                    // version ends the attempts without adding the file.
                    do
                    {
                        try
                        {
                            KitFileManager manager = new KitFileManager(path);
                            if (manager.hasQCInformation())
                            {
                                qcPanels.Add(path);
                            }
                            success = true;
                        }
                        catch (VersionNotSupportedException)
                        {
                            success = true;
                        }
                        catch
                        {
                            i++;
                            Thread.Sleep(200);
                        }
                    } while (i < 10 && !success);
                }
            }
            else if (Directory.Exists(path))
            {
                string[] files = Directory.GetFiles(path);
                foreach (string file in files)
                {
                    crawlQCPanels(file, qcPanels);
                }
                string[] directories = Directory.GetDirectories(path);
                foreach (string directory in directories)
                {
                    crawlQCPanels(directory, qcPanels);
                }
            }

        }

    }
}
