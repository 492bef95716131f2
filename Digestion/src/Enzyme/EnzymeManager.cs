using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MessageLoggerNS;

namespace Digestion.Enzyme
{
    /// <summary>
    /// The program's digest rules, kept in the plain text file DigestRules.txt in the data
    /// directory. Each line holds a name, a tab and the cleavage sites, e.g.
    /// "Trypsin&#9;[KR]|[^P]": a site is the residues before the cut, '|', the residues after it;
    /// a side is one residue, a set such as [KR], an excluded set such as [^P], or empty for any
    /// residue; several sites are separated by commas. Lines starting with '#' are comments. The
    /// file is created with the default rules on first use and read again on every
    /// buildInstance, so edited rules are picked up.
    /// </summary>
    public class EnzymeManager
    {
        /// <summary>
        /// The default digest rule: trypsin cutting after K and R, also before proline.
        /// </summary>
        public const string TRYPSINP_KEY = "Trypsin/P";

        private const string RULES_FILE_NAME = "DigestRules.txt";

        /// <summary>
        /// The rules written into a new rules file.
        /// </summary>
        private static readonly string[][] DEFAULT_RULES = new string[][]
        {
            new string[] { TRYPSINP_KEY, "[KR]|" },
            new string[] { "Trypsin", "[KR]|[^P]" },
            new string[] { "Lys-C", "K|[^P]" },
            new string[] { "Lys-C/P", "K|" },
            new string[] { "CNBr", "M|" }
        };

        private static readonly object instanceLock = new object();
        private static EnzymeManager instance;

        private string loadedRules;
        private string rulesPath;
        private string[] names = new string[0];
        private Dictionary<string, IEnzyme> enzymesByName = new Dictionary<string, IEnzyme>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Raised with all rule names when buildInstance reads rules that differ from the ones
        /// held before.
        /// </summary>
        public event EventHandler<string[]> DBChanged;

        private EnzymeManager()
        {
        }

        /// <summary>
        /// Reads the rules file of the data directory, creating the directory and the file with
        /// the default rules when they do not exist. The instance stays the same, so subscribers
        /// of DBChanged keep being told.
        /// </summary>
        public static void buildInstance(string dataDirPath)
        {
            EnzymeManager manager;
            bool changed;
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new EnzymeManager();
                }
                manager = instance;
                changed = manager.load(Path.Combine(dataDirPath, RULES_FILE_NAME));
            }
            EventHandler<string[]> handler = manager.DBChanged;
            if (changed && handler != null)
            {
                handler(manager, manager.getAllEnzymeNames());
            }
        }

        /// <summary>
        /// The manager; when buildInstance has not been called yet, it is built on the program's
        /// data directory.
        /// </summary>
        public static EnzymeManager getInstance()
        {
            if (instance == null)
            {
                buildInstance(SearchEngineEnvironmentUtil.Util.getDataDirPath());
            }
            return instance;
        }

        /// <summary>
        /// The rule of that name (case is ignored), or null when there is none.
        /// </summary>
        public IEnzyme getEnzyme(string name)
        {
            IEnzyme enzyme;
            if (name != null && enzymesByName.TryGetValue(name.Trim(), out enzyme))
            {
                return enzyme;
            }
            return null;
        }

        /// <summary>
        /// The names of all rules in file order; a new array on every call.
        /// </summary>
        public string[] getAllEnzymeNames()
        {
            return (string[])names.Clone();
        }

        /// <summary>
        /// Writes the rule into the rules file, in the line of the rule named oldName (appended
        /// when oldName is null or unknown), and reads the file again, telling DBChanged. Throws
        /// FormatException for a rule that does not follow the syntax or a name another rule has.
        /// </summary>
        public void saveEnzyme(string oldName, string name, string rule)
        {
            IEnzyme enzyme = EnzymeFactory.Parse(name, rule);
            IEnzyme other = getEnzyme(enzyme.getName());
            if (other != null && !string.Equals(other.getName(), oldName == null ? null : oldName.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                throw new FormatException("The name " + enzyme.getName() + " is used by another digest rule.");
            }
            writeRule(oldName, enzyme.getName() + "\t" + enzyme.getRule());
        }

        /// <summary>
        /// Takes the rule out of the rules file and reads the file again, telling DBChanged.
        /// </summary>
        public void removeEnzyme(string name)
        {
            writeRule(name, null);
        }

        /// <summary>
        /// Replaces the line of the named rule by newLine (drops it when newLine is null); appends
        /// newLine when no line has that name. Comments and the other lines stay as they are.
        /// </summary>
        private void writeRule(string name, string newLine)
        {
            List<string> lines = new List<string>();
            bool replaced = false;
            foreach (string line in File.ReadAllLines(rulesPath))
            {
                int tab = line.IndexOf('\t');
                if (!replaced && name != null && tab > 0 && !line.TrimStart().StartsWith("#")
                    && string.Equals(line.Substring(0, tab).Trim(), name.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    replaced = true;
                    if (newLine != null)
                    {
                        lines.Add(newLine);
                    }
                    continue;
                }
                lines.Add(line);
            }
            if (!replaced && newLine != null)
            {
                lines.Add(newLine);
            }
            File.WriteAllLines(rulesPath, lines);
            buildInstance(Path.GetDirectoryName(rulesPath));
        }

        /// <summary>
        /// Reads the file (writing the defaults first when it is missing) and tells whether the
        /// rules differ from those held before. A line that cannot be read is logged and left out.
        /// </summary>
        private bool load(string path)
        {
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            if (!File.Exists(path))
            {
                writeDefaultRules(path);
            }

            rulesPath = path;
            List<string> newNames = new List<string>();
            Dictionary<string, IEnzyme> newEnzymes = new Dictionary<string, IEnzyme>(StringComparer.OrdinalIgnoreCase);
            StringBuilder readRules = new StringBuilder();
            string[] lines = File.ReadAllLines(path);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                int tab = line.IndexOf('\t');
                try
                {
                    if (tab <= 0)
                    {
                        throw new FormatException("A rule line is a name, a tab and the cleavage sites.");
                    }
                    IEnzyme enzyme = EnzymeFactory.Parse(line.Substring(0, tab), line.Substring(tab + 1));
                    if (newEnzymes.ContainsKey(enzyme.getName()))
                    {
                        throw new FormatException("The name " + enzyme.getName() + " is used twice.");
                    }
                    newEnzymes[enzyme.getName()] = enzyme;
                    newNames.Add(enzyme.getName());
                    readRules.Append(enzyme.getName()).Append('\t').Append(enzyme.getRule()).Append('\n');
                }
                catch (FormatException e)
                {
                    MessageLogger.getInstance().logLine("Digest rule in line " + (i + 1) + " of " + path + " is left out: " + e.Message, ErrorLevel.WARNING, MessageType.GENERAL, e);
                }
            }

            bool changed = loadedRules != null && loadedRules != readRules.ToString();
            loadedRules = readRules.ToString();
            enzymesByName = newEnzymes;
            names = newNames.ToArray();
            return changed;
        }

        private static void writeDefaultRules(string path)
        {
            List<string> lines = new List<string>()
            {
                "# Digest rules: one per line, a name, a tab, then the cleavage sites.",
                "# A site is <residues before the cut>|<residues after the cut>. A side is one residue (K), a set ([KR]),",
                "# an excluded set ([^P]) or empty for any residue. Several sites are separated by commas."
            };
            foreach (string[] rule in DEFAULT_RULES)
            {
                lines.Add(rule[0] + "\t" + rule[1]);
            }
            File.WriteAllLines(path, lines);
        }
    }
}
