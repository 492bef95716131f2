using System;
using System.Collections.Generic;
using System.IO;

namespace EnvironmentVariables
{
    /// <summary>
    /// The instruments known to the QC history: each instrument's key (its serial, also the name
    /// of its folder) with the name shown to the user. Kept in the file "registry.tsv" of the
    /// instruments folder, one "key TAB name" line per instrument.
    /// </summary>
    public class InstrumentRegistry
    {
        public static readonly string REGISTRY_FILE_NAME = "registry.tsv";

        private static InstrumentRegistry instance = null;

        private readonly object REGISTRY_LOCK = new object();
        private readonly string registryFile;
        private readonly Dictionary<string, string> userNames = new Dictionary<string, string>();

        private InstrumentRegistry(string instrumentsPath)
        {
            Directory.CreateDirectory(instrumentsPath);
            registryFile = Path.Combine(instrumentsPath, REGISTRY_FILE_NAME);
            if (File.Exists(registryFile))
            {
                foreach (string line in File.ReadAllLines(registryFile))
                {
                    string[] fields = line.Split('\t');
                    if (fields.Length == 2)
                    {
                        userNames[fields[0]] = fields[1];
                    }
                }
            }
        }

        /// <summary>
        /// Loads the registry of the instruments folder (created if missing); must run before
        /// getInstance.
        /// </summary>
        public static void initializeRegistry(string instrumentsPath)
        {
            instance = new InstrumentRegistry(instrumentsPath);
        }

        public static InstrumentRegistry getInstance()
        {
            if (instance == null)
            {
                throw new Exception("Use initializeRegistry first!");
            }
            return instance;
        }

        /// <summary>
        /// Registers an instrument not yet known under the given name (a known one keeps its
        /// name) and creates its folder in the instruments path. Item1 tells whether the folder
        /// was created, Item2 is its path.
        /// </summary>
        public Tuple<bool, string> registerInstrument(string serial, string userName, string instrumentsPath)
        {
            lock (REGISTRY_LOCK)
            {
                if (!userNames.ContainsKey(serial))
                {
                    userNames[serial] = userName;
                    save();
                }
                string folder = Path.Combine(instrumentsPath, serial);
                bool created = !Directory.Exists(folder);
                Directory.CreateDirectory(folder);
                return new Tuple<bool, string>(created, folder);
            }
        }

        public void renameInstrument(string serial, string userName)
        {
            lock (REGISTRY_LOCK)
            {
                userNames[serial] = userName;
                save();
            }
        }

        /// <summary>
        /// The name shown for the instrument; the key itself for an unknown instrument.
        /// </summary>
        public string getInstrumentUserName(string serial)
        {
            lock (REGISTRY_LOCK)
            {
                string userName;
                return userNames.TryGetValue(serial, out userName) ? userName : serial;
            }
        }

        private void save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> entry in userNames)
            {
                lines.Add(entry.Key + "\t" + entry.Value.Replace('\t', ' ').Replace('\n', ' ').Replace('\r', ' '));
            }
            File.WriteAllLines(registryFile, lines);
        }
    }
}
