/*
 * Manages a protein sequence database kept in a binary format: a version number, length-prefixed
 * metadata (name, original file name, organism, description, entry count, parsing rule, creation
 * and change dates), then a length-prefixed GZip block of length-prefixed header and sequence
 * pairs. Instances come from such a file (by default reading only the metadata and loading entries
 * when Entries is first read), from a stream, or from plain-text FASTA through fromTextFile, and
 * are written back with saveAs. Header lookup maps keyed by the parsing rule's inference token are
 * built lazily from Entries, and if the entries were not in memory beforehand they are dropped
 * again afterwards. Static helpers merge header metadata for protein groups across several files.
 */
using CachingFramework;
using ProteomicsTools.TransferObjects.Digest;
using ProteomicsTools.TransferObjects.Interfaces;
using ProteomicsTools.TransferObjects.Parsing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Util = EnvironmentVariables.Util;
using System.IO.Compression;
using CustomDataStructures;

namespace ProteomicsTools.TransferObjects
{
    public class ManagedFASTAFile : IFasta
    {
        /// <summary>
        /// Appended by saveAs when the lower-cased destination does not already end with it.
        /// </summary>
        public static readonly string FASTAFILEEXTENSION = ".bgsfasta";

        /// <summary>
        /// These two keys are added to every parsed header by ProteinIDMap and IDHeaderMap, holding
        /// the file's Name and the raw header line.
        /// </summary>
        public static readonly string FASTANAME_META_KEY = "FASTAName";
        public static readonly string FASTAHEADER_META_KEY = "FASTAHeader";
        /// <summary>
        /// RAW marks data imported from text by fromTextFile, which loadEntries never rereads.
        /// saveAs always writes the last declared value.
        /// </summary>
        public enum FASTAFileVersion { RAW = 0, V1 = 1 }
        /// <summary>
        /// Stream position right after the metadata, where the compressed block's length prefix
        /// starts; set by loadFromStream and used by getProteinReader to skip the metadata.
        /// </summary>
        private long PROTEINDATAOFFSET = 0;

        private string filePath;
        private int nrOfEntries;
        private IProtein[] entries;
        private string name = "";
        private string originalFileName = "";
        private string organism = "";
        private string description = "";
        private DateTime? dateCreated = null;
        private DateTime? dateChanged = null;
        private FASTAParsingRule parsingRule;

        /// <summary>
        /// Both maps are built on the first access to their property and then kept; nothing in this
        /// class resets them.
        /// </summary>
        private Dictionary<string, List<ParsedHeader>> _idHeaderMap;
        private Dictionary<string, int> _proteinIDMap;

        private FASTAFileVersion fileVersion = FASTAFileVersion.V1;

        /// <summary>
        /// The fixed seed makes the sequence of shuffles the same on every run. The generator is
        /// shared by all instances.
        /// </summary>
        private static Random rng = new Random(10000);

        /// <summary>
        /// Chunk size used by ManagedFASTAProteinReader.readBytes.
        /// </summary>
        private static int MAXBYTESTOREAD = 1024;

        /// <summary>
        /// Opens the file read-only and lets other readers share it. With loadOnlyHeader set, only
        /// the metadata is read, and entries are loaded later by load() through Entries. filePath
        /// is stored with backslashes, and only once the metadata has been read.
        /// </summary>
        public ManagedFASTAFile(string path, bool loadOnlyHeader = true)
        {
            using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                try
                {
                    // Passing this makes loadFromStream fill this instance instead of creating a
                    // new one.
                    loadFromStream(stream, loadOnlyHeader, this);
                    this.filePath = path.Replace("/", "\\"); ;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Disposes the given stream when done. All entries are read at once, because with no file
        /// path they can never be reloaded.
        /// </summary>
        public ManagedFASTAFile(Stream stream)
        {
            using (stream)
            {
                try
                {
                    loadFromStream(stream, false, this);
                    // A null path makes clearCache keep the entries and makes loadEntries return
                    // null, so this instance lives fully in memory.
                    this.filePath = null;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Deep-copies the entries through each entry's copy() and copies the metadata. filePath,
        /// PROTEINDATAOFFSET and the lookup maps are not copied, so the copy has no file behind it
        /// and clearCache leaves its entries in place. Reading Entries here may first load this
        /// instance's entries from disk.
        /// </summary>
        public ManagedFASTAFile copy()
        {
            var copy = new ManagedFASTAFile();
            copy.entries = new IProtein[Entries.Length];
            for (int i = 0; i < copy.entries.Length; i++)
                copy.entries[i] = Entries[i].copy();
            copy.organism = organism;
            copy.parsingRule = parsingRule;
            copy.description = description;
            copy.dateChanged = dateChanged;
            copy.dateCreated = dateCreated;
            copy.nrOfEntries = copy.entries.Length;
            copy.fileVersion = fileVersion;
            copy.originalFileName = originalFileName;
            copy.name = name;
            return copy;
        }

        /// <summary>
        /// Used by the factory methods and copy(), which fill the fields themselves.
        /// </summary>
        private ManagedFASTAFile()
        {
        }



        /// <summary>
        /// Every read calls load(), which reads the entries if they are missing and raises
        /// FinishedLoading even when they were already in memory. The result is null when nothing
        /// could be loaded, for example after a cancelled load or for a file with RAW version.
        /// </summary>
        public IProtein[] Entries
        {
            get
            {
                load();
                return entries;
            }
        }

        /// <summary>
        /// Returns the parsing rule's Keywords set with the two meta keys added, since both appear
        /// in every parsed header.
        /// </summary>
        public HashSet<string> getAllSupportedMetaKeywords()
        {
            var set = parsingRule.Keywords;
            set.Add(FASTANAME_META_KEY);
            set.Add(FASTAHEADER_META_KEY);
            return set;
        }

        /// <summary>
        /// Maps each inference ID to its position in Entries. If an ID occurs more than once, the
        /// last one wins, and entries without the token still advance the index. Example: headers
        /// with IDs A, none, A give {A: 2}. Every entry must be a FASTAFileProteinEntry, because of
        /// the cast in the loop.
        /// </summary>
        public Dictionary<string, int> ProteinIDMap
        {
            get
            {
                if (_proteinIDMap == null)
                {
                    // Noted before Entries is touched, so a load done only to build the map can be
                    // dropped again afterwards.
                    var isInMem = entries != null;
                    var idToken = parsingRule.InferenceToken;
                    _proteinIDMap = new Dictionary<string, int>(Entries.Length);
                    var ind = 0;
                    foreach (FASTAFileProteinEntry entry in Entries)
                    {
                        var dic = ParsingRule.Parse(entry.Header);
                        dic[FASTANAME_META_KEY] = Name;
                        dic[FASTAHEADER_META_KEY] = entry.Header;
                        string inferID = null;
                        if (dic != null && dic.TryGetValue(idToken, out inferID))
                            _proteinIDMap[inferID] = ind;
                        ind++;
                    }
                    // Frees the entries only if they were loaded just for this pass; clearCache
                    // keeps them anyway when there is no file path.
                    if (!isInMem) clearCache();
                }
                return _proteinIDMap;
            }
        }

        /// <summary>
        /// The ID is looked up in ProteinIDMap and the protein is then taken from Entries at that
        /// index, which may reload the entries from the file.
        /// </summary>
        public bool TryGetProtein(string inferenceID, out IProtein protein)
        {
            var index = 0;
            if (ProteinIDMap.TryGetValue(inferenceID, out index))
            {
                protein = Entries[index];
                return true;
            }
            protein = null;
            return false;
        }

        /// <summary>
        /// Unlike ProteinIDMap, this keeps every header for an ID in file order, each as a
        /// ParsedHeader that also holds the file name and raw header keys. Entries whose header
        /// lacks the inference token are left out.
        /// </summary>
        public Dictionary<string, List<ParsedHeader>> IDHeaderMap
        {
            get
            {
                if (_idHeaderMap == null)
                {
                    _idHeaderMap = new Dictionary<string, List<ParsedHeader>>();
                    var isInMem = entries != null;
                    var idToken = parsingRule.InferenceToken;
                    foreach (FASTAFileProteinEntry entry in Entries)
                    {
                        var dic = ParsingRule.Parse(entry.Header);
                        dic[FASTANAME_META_KEY] = Name;
                        dic[FASTAHEADER_META_KEY] = entry.Header;
                        string inferID = null;
                        if (dic != null && dic.TryGetValue(idToken, out inferID))
                        {
                            if (!_idHeaderMap.ContainsKey(inferID)) _idHeaderMap[inferID] = new List<ParsedHeader>();
                            _idHeaderMap[inferID].Add(new ParsedHeader(dic));
                        }
                    }
                    if (!isInMem) clearCache();
                }
                return _idHeaderMap;
            }
        }


        /// <summary>
        /// Joins the metaKey values of all headers that share the ID with ";". Example: two headers
        /// whose values are X and Y give "X;Y". Returns an empty string when the ID is unknown or
        /// no header has the key.
        /// </summary>
        public string getMetaValue(string inferenceId, string metaKey)
        {
            var str = new StringBuilder();
            List<ParsedHeader> headerMeta = null;
            string metaValue = null;
            var sep = "";
            if (IDHeaderMap.TryGetValue(inferenceId, out headerMeta))
            {
                foreach (var e in headerMeta)
                {
                    metaValue = null;
                    if (e.TryGetValue(metaKey, out metaValue))
                    {
                        str.Append(sep); str.Append(metaValue);
                        sep = ";";
                    }
                }
            }
            return str.ToString();
        }

        /// <summary>
        /// Starts from a copy of the first header so the cached map is not changed, then merges the
        /// rest into it with ",". Returns null when the ID is unknown or has no headers.
        /// </summary>
        public ParsedHeader getMergedHeaderMeta(string inferenceId)
        {
            var entries = new List<ParsedHeader>();
            if (IDHeaderMap.TryGetValue(inferenceId, out entries) && entries.Count > 0)
            {
                var tmpEntry = new ParsedHeader(entries[0]);
                for (int i = 1; i < entries.Count; i++)
                    tmpEntry.Merge(entries[i], ",");

                return tmpEntry;
            }
            return null;
        }

        /// <summary>
        /// Returns copies so callers cannot change the cached headers; returns null for an unknown
        /// ID.
        /// </summary>
        public List<ParsedHeader> getHeaderMeta(string inferenceId)
        {
            List<ParsedHeader> headerMeta = null;
            if (IDHeaderMap.TryGetValue(inferenceId, out headerMeta))
            {
                var tmpList = new List<ParsedHeader>();
                foreach (var e in headerMeta) tmpList.Add(new ParsedHeader(e));
                return tmpList;
            }
            return null;
        }

        public IProtein[] Proteins
        {
            get
            {
                return Entries;
            }
        }

        public DateTime? DateCreated
        {
            get
            {
                return dateCreated;
            }
        }

        public DateTime? DateModified
        {
            get
            {
                return dateChanged;
            }
        }

        /// <summary>
        /// An index outside Proteins gives null rather than an exception.
        /// </summary>
        public PeptideStringSequence getPeptideSequence(DigestPeptide peptide)
        {
            if (peptide.ProteinIndex >= 0 && peptide.ProteinIndex < Proteins.Length)
                return new PeptideStringSequence(Proteins[peptide.ProteinIndex], peptide.Offset, peptide.Length);
            return null;
        }

        /// <summary>
        /// Unlike getPeptideSequence, there is no range check here, so ProteinIndex must be a valid
        /// index into Proteins.
        /// </summary>
        public bool isDecoy(DigestPeptide peptide)
        {
            return Proteins[peptide.ProteinIndex].IsDecoy;
        }

        /// <summary>
        /// Fisher–Yates shuffle of the loaded entries, followed by renumbering, so each protein's
        /// Index and InferenceId become its new position as text. Each Proteins access goes through
        /// load() and raises FinishedLoading. For a file-backed instance, the new order lasts only
        /// until clearCache drops the entries and they are reread from disk.
        /// </summary>
        public void ShuffleProteins()
        {
            int n = Proteins.Length;
            while (n > 1)
            {
                n--;
                // k ranges over 0..n, so an element can stay where it is. Example: with n = 3, k
                // is one of 0, 1, 2 or 3.
                int k = rng.Next(n + 1);
                IProtein value = Proteins[k];
                Proteins[k] = Proteins[n];
                Proteins[n] = value;
            }
            for (int i = 0; i < Proteins.Length; i++)
            {
                Proteins[i].Index = i;
                Proteins[i].InferenceId = i.ToString();
            }
        }
        /// <summary>
        /// Drops the entries only when there is a file to reload them from. Instances with no path
        /// keep theirs, since losing them would be permanent.
        /// </summary>
        public void clearCache()
        {
            if (filePath != null) entries = null;
        }
        public string FilePath
        {
            get
            {
                return filePath;
            }
        }

        public FASTAParsingRule ParsingRule
        {
            get
            {
                return parsingRule;
            }

            set
            {
                parsingRule = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public string OriginalFileName
        {
            get
            {
                return originalFileName;
            }
        }

        public int NrOfEntries
        {
            get
            {
                return nrOfEntries;
            }
        }

        public string Organism
        {
            get
            {
                return organism;
            }

            set
            {
                organism = value;
            }
        }

        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                description = value;
            }
        }
        /// <summary>
        /// Set by cancelLoading, checked after every entry read in loadFromStream, and reset at the
        /// end of each load().
        /// </summary>
        private bool loadingCanceled;
        private EventHandler<Tuple<int, int>> dataEntriesLoading;
        /// <summary>
        /// Raised once per entry during a full load into an existing instance. The arguments are
        /// the number of entries read so far and the entry count from the metadata.
        /// </summary>
        public event EventHandler<Tuple<int, int>> DataEntriesLoading
        {
            add { dataEntriesLoading = (EventHandler<Tuple<int, int>>)Delegate.Combine(dataEntriesLoading, value); }
            remove { dataEntriesLoading = (EventHandler<Tuple<int, int>>)Delegate.Remove(dataEntriesLoading, value); }
        }
        private EventHandler finishedLoading;
        public event EventHandler FinishedLoading
        {
            add { finishedLoading = (EventHandler)Delegate.Combine(finishedLoading, value); }
            remove { finishedLoading = (EventHandler)Delegate.Remove(finishedLoading, value); }
        }

        /// <summary>
        /// Raises FinishedLoading whenever loading was not cancelled, even if nothing had to be
        /// read. The flag is then reset so the next load starts fresh.
        /// </summary>
        public void load()
        {
            if (entries == null) entries = loadEntries();
            if (finishedLoading != null && !loadingCanceled) finishedLoading(this, null);
            loadingCanceled = false;
        }
        public void cancelLoading()
        {
            loadingCanceled = true;
        }

        /// <summary>
        /// Rereads the whole file into this instance, which overwrites name, organism, dates and
        /// the other metadata with the values on disk. Only V1-or-later instances with an existing
        /// file are reloaded; all other cases return null. A cancelled load also yields null.
        /// </summary>
        private IProtein[] loadEntries()
        {
            if (fileVersion >= FASTAFileVersion.V1 && filePath != null && File.Exists(filePath))
            {
                using (Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    try
                    {
                        var parseRule = parsingRule; //Because change in link to this should set to create new in loadFromStream
                        loadFromStream(stream, false, this);
                        // Puts back the rule object held before the reload in place of the one
                        // just parsed from the file; when there was none, the parsed rule is kept.
                        if (parseRule != null) parsingRule = parseRule;
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                }
                return entries;
            }
            return null;
        }

        /// <summary>
        /// Does nothing for instances with no file. Because saveAs adds the extension when it is
        /// missing, a text import is saved next to its source under a new name, and filePath is
        /// left unchanged.
        /// </summary>
        public void save()
        {
            if (filePath != null)
                saveAs(filePath);
        }

        /// <summary>
        /// Writes each header exactly as stored (text imports keep their leading "&gt;") and passes
        /// each sequence to Util.SplitStringToEqualParts with a part size of 60, writing each part
        /// on its own line.
        /// </summary>
        public void exportAsFASTA(string destination)
        {
            var outStream = new StreamWriter(destination);
            var prot = Entries;
            foreach (FASTAFileProteinEntry fbs in prot)
            {
                outStream.WriteLine(fbs.Header);
                var splitSeq = Util.SplitStringToEqualParts(fbs.Sequence, 60);
                foreach (string seq in splitSeq)
                    outStream.WriteLine(seq);
            }
            outStream.Close();
        }
        /// <summary>
        /// Writes a tab-separated table: one column per key of the first entry's parsed header,
        /// then the sequence. Keys that appear only in later entries get no column, and a missing
        /// key gives an empty cell.
        /// </summary>
        public void exportTable(string destination)
        {
            var outStream = new StreamWriter(destination);
            var prot = Entries;
            var rule = parsingRule;
            // Column names come from the first entry alone, so Entries must not be empty. The same
            // set is then enumerated for every row, which keeps the columns lined up.
            var keywords = new HashSet<string>(rule.Parse(((FASTAFileProteinEntry)prot[0]).Header).Keys);
            string firstRow = "";
            string sep = "";
            foreach (string k in keywords)
            {
                firstRow += sep + k;
                sep = "\t";
            }
            firstRow += sep + "Sequence";

            outStream.WriteLine(firstRow);
            foreach (FASTAFileProteinEntry fbs in prot)
            {
                var strB = new StringBuilder();
                sep = "";
                foreach (string k in keywords)
                {
                    string val = "";
                    var dic = rule.Parse(fbs.Header);
                    if (!dic.TryGetValue(k, out val))
                        val = "";

                    strB.Append(sep);
                    strB.Append(val);

                    sep = "\t";
                }
                strB.Append(sep);
                strB.Append(fbs.Sequence);
                outStream.WriteLine(strB.ToString());
            }


            outStream.Close();
        }

        /// <summary>
        /// Writes to destination + "tmp" first and replaces the target only after that write has
        /// succeeded. If the target does not exist yet, dateCreated takes the last change time;
        /// when that is null, saveAs(Stream) sets it to now.
        /// </summary>
        public void saveAs(string destination)
        {
            if (!destination.ToLower().EndsWith(ManagedFASTAFile.FASTAFILEEXTENSION)) destination = destination + ManagedFASTAFile.FASTAFILEEXTENSION;
            if (!File.Exists(destination)) dateCreated = dateChanged;
            // generate temp path
            string tmpPath = destination + "tmp";
            // Refreshes the stored count so the written metadata matches the entries.
            // saveAs(Stream) writes nrOfEntries as it is.
            nrOfEntries = Entries.Length;
            Stream tmpStream = null;
            try
            {
                //write file into temp path
                tmpStream = new FileStream(tmpPath, FileMode.Create, FileAccess.Write, FileShare.None);
                saveAs(tmpStream);
                tmpStream.Close();
                tmpStream = null;

                //write tmp to file
                if (File.Exists(destination)) File.Delete(destination);
                // The old file is deleted first because the two-argument File.Move throws if the
                // destination exists.
                File.Move(tmpPath, destination);
            }
            catch
            {
                // keep original file if it is stored
                if (tmpStream != null) { try { tmpStream.Close(); } catch { } tmpStream = null; }
                // Errors during cleanup are ignored so that the rethrow passes on the original
                // exception.
                try { if (File.Exists(tmpPath)) File.Delete(tmpPath); } catch { }
                throw;
            }
            finally
            {
                if (tmpStream != null) tmpStream.Close();
            }
        }

        /// <summary>
        /// Writes the format in exactly the order loadFromStream reads it, each text or date field
        /// preceded by its byte length. The stream is left open. dateChanged becomes the current
        /// time, and dateCreated is set only if it was empty.
        /// </summary>
        public void saveAs(Stream stream)
        {
            dateChanged = DateTime.Now;
            dateCreated = !dateCreated.HasValue ? dateChanged : dateCreated;

            // Takes the highest declared version, currently V1, so files are always written in the
            // newest layout.
            var versions = (FASTAFileVersion[])Enum.GetValues(typeof(FASTAFileVersion));
            var version = versions[versions.Length - 1];
            stream.write(((int)version).toByte());
            byte[] buf = name.toByte();
            stream.write(buf.Length.toByte());
            stream.write(buf);
            buf = originalFileName.toByte();
            stream.write(buf.Length.toByte());
            stream.write(buf);
            buf = organism.toByte();
            stream.write(buf.Length.toByte());
            stream.write(buf);
            buf = description.toByte();
            stream.write(buf.Length.toByte());
            stream.write(buf);
            stream.write(nrOfEntries.toByte());
            // parsingRule must be set; it is stored as its parsable string and rebuilt with
            // FASTAParsingRule.ParseString on load.
            buf = parsingRule.getParsableString().toByte();
            stream.write(buf.Length.toByte());
            stream.write(buf);
            buf = dateCreated.Value.objectToByte();
            stream.write(buf.Length.toByte());
            stream.write(buf);
            buf = dateChanged.Value.objectToByte();
            stream.write(buf.Length.toByte());
            stream.write(buf);

            // The entries are compressed into memory first so the compressed size can be written
            // as a prefix before the block, which ManagedFASTAProteinReader needs in order to
            // bound its read.
            MemoryStream ms = new MemoryStream();
            // leaveOpen keeps ms usable after gz.Close(), and that call is what writes the final
            // compressed data into ms.
            GZipStream gz = new GZipStream(ms, CompressionMode.Compress, true);
            foreach (var entry in Entries)
            {
                FASTAFileProteinEntry fbs = (FASTAFileProteinEntry)entry;
                buf = fbs.Header.toByte();
                gz.write(buf.Length.toByte());
                gz.write(buf);
                buf = fbs.Sequence.toByte();
                gz.write(buf.Length.toByte());
                gz.write(buf);
            }
            gz.Close();
            buf = ms.ToArray();
            ms.Close();
            stream.write(buf.Length.toByte());
            stream.write(buf);
        }



        /// <summary>
        /// Reads the metadata into usedInstance, or into a new instance, and with onlyHeader false
        /// also reads all entries. Versions at or above the enum member count raise
        /// FormatException. A RAW or negative version returns null without touching any instance.
        /// </summary>
        public static ManagedFASTAFile loadFromStream(Stream stream, bool onlyHeader = true, ManagedFASTAFile usedInstance = null)
        {
            int val = stream.readInt();
            if (val >= Enum.GetValues(typeof(FASTAFileVersion)).Length)
            {
                throw new System.FormatException("FASTA file version is not recognized");
            }
            var version = (FASTAFileVersion)val;
            if (version >= FASTAFileVersion.V1)
            {
                var file = usedInstance == null ? new ManagedFASTAFile() : usedInstance;
                // Clears any earlier cancel so it cannot cut this load short.
                file.loadingCanceled = false;
                file.fileVersion = version;
                int length = stream.readInt();
                file.name = stream.readString(length);
                length = stream.readInt();
                file.originalFileName = stream.readString(length);
                length = stream.readInt();
                file.organism = stream.readString(length);
                length = stream.readInt();
                file.description = stream.readString(length);
                file.nrOfEntries = stream.readInt();
                if (file.nrOfEntries < 0)
                {
                    throw new System.FormatException("FASTA file entry count is not valid");
                }
                length = stream.readInt();
                file.parsingRule = FASTAParsingRule.ParseString(stream.readString(length));
                length = stream.readInt();
                file.dateCreated = (DateTime)stream.readObject(length, typeof(DateTime));
                length = stream.readInt();
                file.dateChanged = (DateTime)stream.readObject(length, typeof(DateTime));

                // Taken before any entry is read, so getProteinReader can later jump straight to
                // the protein block; the stream must support Position.
                file.PROTEINDATAOFFSET = stream.Position;



                if (!onlyHeader)
                {
                    var loadedEntries = new List<IProtein>();
                    // leaveStreamOpen is true because the caller owns and disposes the stream.
                    var reader = new ManagedFASTAProteinReader(stream, file, true);
                    FASTAFileProteinEntry prot = null;
                    int index = 0;
                    // Stops at the first null from Read (end of data or a read error) or when
                    // cancelLoading was called from a handler or another caller.
                    while ((prot = reader.Read()) != null && !file.loadingCanceled)
                    {
                        loadedEntries.Add(prot);
                        index++;
                        if (usedInstance != null && usedInstance.dataEntriesLoading != null)
                            usedInstance.dataEntriesLoading(usedInstance, new Tuple<int, int>(index, usedInstance.nrOfEntries));
                    }
                    reader.Close();
                    // A cancelled load leaves entries null, so the next Entries access starts
                    // over.
                    file.entries = file.loadingCanceled ? null : loadedEntries.ToArray();
                }

                return file;
            }


            return null;
        }

        /// <summary>
        /// Opens its own read stream positioned at the protein block, so entries can be read one at
        /// a time without loading them all. The reader owns that stream and releases it on Close.
        /// The offset is set only when loadFromStream has run on this instance.
        /// </summary>
        public ManagedFASTAProteinReader getProteinReader()
        {
            Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            stream.Position = PROTEINDATAOFFSET;
            return new ManagedFASTAProteinReader(stream, this, false);
        }

        /// <summary>
        /// Sequential reader for the compressed entry block. It numbers the entries from 0 in the
        /// order they are read.
        /// </summary>
        public class ManagedFASTAProteinReader
        {
            private GZipStream stream;
            private ManagedFASTAFile parent;
            private int index;

            /// <summary>
            /// Reads the block's compressed length and hands it, with the ownership flag, to
            /// FixedLengthReadStream; closing the GZipStream also closes that wrapper.
            /// </summary>
            internal ManagedFASTAProteinReader(Stream fileStream, ManagedFASTAFile parent, bool leaveStreamOpen)
            {
                this.parent = parent;
                var length = fileStream.readInt();
                stream = new GZipStream(new FixedLengthReadStream(fileStream, length, leaveStreamOpen), CompressionMode.Decompress, false);
            }

            /// <summary>
            /// Calling it again does nothing; afterwards Read returns null.
            /// </summary>
            public void Close()
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                    parent = null;
                }
            }

            /// <summary>
            /// Returns the next entry, or null when the length prefix is zero or less. Any
            /// exception while reading, including a read after Close, is caught and also gives
            /// null, so null is the only end signal.
            /// </summary>
            public FASTAFileProteinEntry Read()
            {
                FASTAFileProteinEntry protein = null;


                try
                {
                    int length = stream.readInt();
                    if (length > 0)
                    {
                        var header = readBytes(length).readString(length);




                        length = stream.readInt();
                        var sequence = readBytes(length).readString(length);

                        // The index advances only when an entry is built, so entries are numbered
                        // without gaps.
                        protein = new FASTAFileProteinEntry(header, sequence, index++, parent, false);
                    }
                }
                catch
                {

                }

                return protein;
            }

            /// <summary>
            /// Reads up to length bytes in chunks of at most MAXBYTESTOREAD and returns fewer if
            /// the stream ends early. Example: for 2500 bytes it reads 1024, 1024 and then 452. For
            /// length 0 it returns an empty array.
            /// </summary>
            private byte[] readBytes(int length)
            {
                if (length < 0) throw new FormatException("FASTA entry length is not valid");
                using (var ms = new MemoryStream())
                {
                    var buffer = new byte[Math.Min(length, MAXBYTESTOREAD)];
                    int remainingBytes = length;
                    while (remainingBytes > 0)
                    {
                        var bytesRead = stream.Read(buffer, 0, Math.Min(remainingBytes, buffer.Length));
                        if (bytesRead <= 0) break;
                        ms.Write(buffer, 0, bytesRead);
                        remainingBytes -= bytesRead;
                    }
                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Builds an in-memory instance from a plain-text FASTA file, named after the file, with
        /// organism "Unknown" and version RAW. parsingRule is not set here. Since the version is
        /// RAW, loadEntries never rereads the text, so entries dropped by clearCache are not
        /// restored.
        /// </summary>
        public static ManagedFASTAFile fromTextFile(string source)
        {
            var file = new ManagedFASTAFile();
            var entries = readProteinEntries(source, file);
            file.entries = entries;
            file.name = new FileInfo(source).Name;
            file.filePath = source.Replace("/", "\\");
            file.organism = "Unknown";
            file.description = "";
            file.nrOfEntries = entries.Length;
            file.fileVersion = FASTAFileVersion.RAW;
            file.originalFileName = new FileInfo(source).Name;
            return file;
        }

        /// <summary>
        /// Each trimmed line starting with "&gt;" opens a new entry, and the "&gt;" is kept in the
        /// header. Lines before the first header are ignored, and later lines are joined into the
        /// current sequence. A header with no sequence lines still gives an entry with an empty
        /// sequence. Each entry's index is its position in the list.
        /// </summary>
        internal static FASTAFileProteinEntry[] readProteinEntries(string txtSource, ManagedFASTAFile parent)
        {
            var reader = new StreamReader(txtSource);
            string line = "";
            string header = null;
            StringBuilder seq = null;
            var entries = new List<FASTAFileProteinEntry>();
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.StartsWith(">"))
                {
                    if (header != null && seq != null)
                    {
                        entries.Add(new FASTAFileProteinEntry(header, seq, entries.Count, parent, false));
                    }
                    header = line;
                    seq = new StringBuilder();
                }
                else if (seq != null)
                {
                    seq.Append(line);
                }
            }

            if (header != null && seq != null)
            {
                entries.Add(new FASTAFileProteinEntry(header, seq, entries.Count, parent, false));
            }
            reader.Close();
            return entries.ToArray();
        }





        /// <summary>
        /// Treats the whole set as a single group.
        /// </summary>
        public static ParsedHeader gatherAllCombinedMeta(HashSet<string> allProteins, ManagedFASTAFile[] fastas, bool onlyPerfectMatch = true, bool collapseUnique = true)
        {
            return gatherAllCombinedMeta(new List<HashSet<string>>() { allProteins }, fastas, onlyPerfectMatch, collapseUnique);
        }
        /// <summary>
        /// Splits the group on ";", "," and "|" and looks up every ID in every file. An ID found in
        /// several files yields several proteins, ordered first by file and then by ID.
        /// </summary>
        public static List<IProtein> getAllProteins(ManagedFASTAFile[] fastas, string proteinGroup)
        {
            var proteinsIds = proteinGroup.Split(';', ',', '|');

            var resultList = new List<IProtein>();
            foreach (var fasta in fastas)
            {
                foreach (var id in proteinsIds)
                {
                    IProtein tmpProtein = null;
                    if (fasta.TryGetProtein(id, out tmpProtein))
                    {
                        resultList.Add(tmpProtein);
                    }
                }
            }
            return resultList;
        }


        /// <summary>
        /// Drops one leading and one trailing ";", then splits groups on "|" and IDs on ";".
        /// Example: ";P1;P2|P3;" gives the groups {P1, P2} and {P3}.
        /// </summary>
        public static ParsedHeader gatherAllCombinedMeta(string groupID, ManagedFASTAFile[] fastas, bool onlyPerfectMatch = true, bool collapseUnique = true)
        {
            groupID = groupID.StartsWith(";") ? groupID.Substring(1) : groupID;
            groupID = groupID.EndsWith(";") ? groupID.Substring(0, groupID.Length - 1) : groupID;

            var rawGroups = groupID.Split('|');

            var allProGroups = new List<HashSet<string>>();
            foreach (var rawGroup in rawGroups)
            {
                var hashSet = new HashSet<string>(rawGroup.Split(';'));
                allProGroups.Add(hashSet);
            }


            return gatherAllCombinedMeta(allProGroups, fastas, onlyPerfectMatch, collapseUnique);
        }

        /// <summary>
        /// For each group, each ID's merged header from the first file that knows it is joined into
        /// the group with ";", and the groups are then joined with "|". If fastas is null, the
        /// result is null. Otherwise keywords missing from the result are added as empty values.
        /// </summary>
        public static ParsedHeader gatherAllCombinedMeta(List<HashSet<string>> allProteinGroups, ManagedFASTAFile[] fastas, bool onlyPerfectMatch = true, bool collapseUnique = true)
        {
            ParsedHeader allMerged = null;
            if (fastas != null)
            {
                var ParentUsed = new HashSet<string>();
                var childEntries = new List<ParsedHeader>();
                var nrOfIDs = 0;
                var nrOfMatched = 0;
                foreach (var allgroups in allProteinGroups)
                {
                    var parent = new ParsedHeader();
                    // Cleared for each group, so an ID listed in two groups is merged and counted
                    // in both.
                    ParentUsed.Clear();
                    nrOfIDs += allgroups.Count;
                    foreach (var proteinId in allgroups)
                    {
                        var child = new ParsedHeader();
                        foreach (var fasta in fastas)
                        {
                            ParsedHeader normalizedHeader = null;
                            // Once a file has supplied this ID, later files are skipped, so only
                            // the first match contributes.
                            if (!ParentUsed.Contains(proteinId))
                            {
                                if ((normalizedHeader = fasta.getMergedHeaderMeta(proteinId)) != null)
                                {
                                    child.Merge(normalizedHeader, ",");
                                    ParentUsed.Add(proteinId);
                                }
                            }
                        }
                        parent.Merge(child, ";");
                    }
                    nrOfMatched += ParentUsed.Count;
                    // Groups whose merged header has no keys are left out of the result.
                    if (parent.Count > 0)
                        childEntries.Add(parent);
                }
                allMerged = new ParsedHeader();
                foreach (var e in childEntries)
                {
                    allMerged.Merge(e, "|");
                }
                // With onlyPerfectMatch, a single unknown ID makes the whole result null. Both
                // nrOfIDs and nrOfMatched count IDs per group.
                if (nrOfMatched != nrOfIDs && onlyPerfectMatch)
                {
                    allMerged = null;
                }
                else if (collapseUnique)
                {
                    // Example: a key whose value is "P1;P1|P1" becomes "P1".
                    allMerged = CollapseUnique(allMerged);
                }
            }
            allMerged = enrichMissingValues(allMerged, fastas);
            return allMerged;
        }

        /// <summary>
        /// Adds an empty value for every keyword of any file's parsing rule that h lacks, so
        /// results from different files share the same keys. h is changed in place and returned.
        /// </summary>
        public static ParsedHeader enrichMissingValues(ParsedHeader h, ManagedFASTAFile[] fastas)
        {
            if (h != null && fastas != null)
            {
                var allPublicKeywords = allKeywordTokens(fastas);
                foreach (var keyword in allPublicKeywords)
                {
                    if (!h.ContainsKey(keyword))
                    {
                        h[keyword] = "";
                    }
                }
            }
            return h;
        }

        public static HashSet<string> allKeywordTokens(ManagedFASTAFile[] fastas)
        {
            var allIDTokens = new HashSet<string>();
            foreach (var fasta in fastas) allIDTokens.UnionWith(fasta.ParsingRule.Keywords);
            return allIDTokens;
        }

        /// <summary>
        /// Two files count as equal when organism and entry count match and the sets of entry
        /// FastaDescription values match, ignoring order and duplicates; names are not compared.
        /// Entries are loaded on both sides.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ManagedFASTAFile)
            {
                var other = (ManagedFASTAFile)obj;
                if (other.Organism != Organism ||
                   other.NrOfEntries != NrOfEntries)
                    return false;

                var parDesc = new HashSet<string>(Entries.Select(x => x.FastaDescription));
                var othDesc = new HashSet<string>(other.Entries.Select(x => x.FastaDescription));

                return parDesc.SetEquals(othDesc);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        /// <summary>
        /// Splits each value on ";", "|" and "," and keeps the single token when all tokens are the
        /// same; otherwise the value stays unchanged. Example: "A,A;A" gives "A", while "A;B" stays
        /// "A;B".
        /// </summary>
        public static ParsedHeader CollapseUnique(ParsedHeader header)
        {
            var main = new ParsedHeader();
            foreach (var item in header)
            {
                var split = new HashSet<string>(item.Value.Split(';', '|', ','));
                if (split.Count == 1) main[item.Key] = split.First();
                else main[item.Key] = item.Value;
            }
            return main;
        }
    }
}
