/*
 * Holds Gene Ontology style annotations per protein accession, either built from a GAF or other
 * delimited text file or read from a binary file that has a length-prefixed header followed by one
 * block of entries per accession. Annotation texts and GO IDs are interned into two uint-keyed
 * dictionaries. Each GeneAnnotationEntry keeps only those keys plus namespace and evidence bytes,
 * and resolves its strings through its parent. A file load can stop after the header: the stream
 * position where entries begin is kept in entriesOffset, and GetAllEntries later reopens filePath,
 * seeks there and fills allEntries under a lock. saveToStream and loadFromStream must write and
 * read the header fields in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using ProteomicsTools.TransferObjects.Interfaces;
using CachingFramework;
using EnvironmentVariables;
using ProteomicsTools.TransferObjects.GOManager;

namespace ProteomicsTools.TransferObjects {
    public class ManagedGeneAnnotationFile : IGeneAnnotationProvider {
        /// <summary>
        /// saveToStream writes the value from Util.getLastEnumEntry as the first field of a saved
        /// file, and loadFromStream reads it back.
        /// </summary>
        public enum GeneAnnotationFileVersion : int { GOA_V1 }

        public static readonly String GENEANNOTATIONFILEEXTENSION = ".goannotation";


        /// <summary>
        /// maps an int of 'annotation' entry to string content//mapped to <see cref="annotationContent"/>
        /// </summary>
        private Dictionary<uint, String> annotationRepository = new Dictionary<uint, string>();
        /// <summary>
        /// maps an int of 'goid' entry to string content//mapped to <see cref="annotationContent"/>
        /// </summary>
        private Dictionary<uint, String> goIDRepository = new Dictionary<uint, string>();

        /// <summary>
        /// Set when a file is read and again before each save; nothing else here reads it.
        /// </summary>
        private GeneAnnotationFileVersion version;

        /// <summary>
        /// Entries by protein accession; null means not loaded yet, flushed or cancelled, and
        /// GetAllEntries then reloads them from filePath.
        /// </summary>
        private Dictionary<string, List<GeneAnnotationEntry>> allEntries;

        /// <summary>
        /// Raised after each accession block is read, with the zero-based block index and the
        /// total, so the last report for 10 blocks is (9, 10).
        /// </summary>
        public event EventHandler<Tuple<int,int>> DataEntriesLoading;
        /// <summary>
        /// Raised only when a load finishes without being cancelled, with null event args.
        /// </summary>
        public event EventHandler FinishedLoading;

        /// <summary>
        /// Serializes loading in GetAllEntries with clearing in ClearEntries.
        /// </summary>
        private Object ENTRIESLOCK = new object();
        private String name = "";
        private String originalFileName = "";
        private String filePath;
        /// <summary>
        /// Number of accession blocks announced by a file header; only loadFromStream sets it, so
        /// objects built from text keep 0.
        /// </summary>
        private int nrOfEntries;
        private String organism = "";
        private String description = "";
        private DateTime? dateCreated = null;
        private DateTime? dateChanged = null;

        /// <summary>
        /// Used by the factory methods, which fill the fields directly.
        /// </summary>
        private ManagedGeneAnnotationFile() {
            
        }

        /// <summary>
        /// With loadOnlyHeader false the entries are read from this same stream before it closes;
        /// otherwise they are read later by reopening filePath.
        /// </summary>
        public ManagedGeneAnnotationFile(String path, bool loadOnlyHeader = true) {
            using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read)){
                try {
                    loadFromStream(stream, loadOnlyHeader, this);
                    // Forward slashes become backslashes, and later lazy loads reopen this path.
                    filePath = path.Replace("/", "\\");
                } catch (Exception e) {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Comparing loads the entries of both objects, from disk if needed, because their
        /// accession sets must match.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj is ManagedGeneAnnotationFile) {
                var o = (ManagedGeneAnnotationFile)obj;
                //for the purpose of Recognizing a GO annotation file when loading multiple files we just need to have the same original file name and the same proteins.
                if (originalFileName.Equals(o.originalFileName)) {
                    // GetAllEntries returns null when loading was cancelled, and this line then
                    // throws.
                    var proteinIDsOfThis = new HashSet<string>(GetAllEntries().Keys);
                    var proteinIDsOfO = new HashSet<string>(o.GetAllEntries().Keys);
                    return proteinIDsOfThis.SetEquals(proteinIDsOfO);
                }
            }
            return false;
        }

        /// <summary>
        /// saves the ManagedGeneAnnotationFile to its original path, if this object was loaded from a file.
        /// </summary>
        public void save() {
            // Objects built from text have no filePath until saveAs is called, so this does
            // nothing for them.
            if (filePath != null) {
                saveAs(filePath);
            }
        }

        /// <summary>
        /// Exposes this single file as the provider's list of files.
        /// </summary>
        public ManagedGeneAnnotationFile[] AnnotationFiles { get { return new ManagedGeneAnnotationFile[1] { this }; } }

        #region Meta Data
        public String Name { get { return name; } set { name = value; } }
        public String OriginalFileName { get { return originalFileName; } }
        public int NrOfEntries { get { return nrOfEntries; } }
        public String Organism { get { return organism; } set { organism = value; } }
        public String Description { get { return description; } set { description = value; } }
        public DateTime? DateCreated { get { return dateCreated; } }
        public DateTime? DateModified { get { return dateChanged; } }


        /// <summary>
        /// returns all entries by gene id!
        /// </summary>
        public Dictionary<String, List<GeneAnnotationEntry>> Entries { get { return GetAllEntries(); } }

        /// <summary>
        /// Unlike ClearEntries this drops the entries even when filePath is null, and the next
        /// GetAllEntries then has no file to reload them from.
        /// </summary>
        public void FlushEntries() {
            allEntries = null;
        }

        /// <summary>
        /// triggers loading of entries.
        /// </summary>
        public void LoadEntries() {
            // GetAllEntries already stores the loaded dictionary in allEntries, so this assignment
            // repeats that.
            if (allEntries == null) {
                allEntries = GetAllEntries();
            }
        }
        #endregion


        public Dictionary<String, List<GeneAnnotationEntry>> GetAllEntries() {
            // Reading the field once stops a concurrent ClearEntries from turning an already
            // checked value into null before it is returned.
            Dictionary<String, List<GeneAnnotationEntry>> retVal = allEntries;

            if (retVal == null) {
                // While a load holds the lock, ClearEntries waits, so it cannot clear allEntries
                // in the middle of a load.
                lock (ENTRIESLOCK) {
                    Stream stream = null;
                    try {
                        // The file is opened afresh, and loadEntriesFromStream seeks to
                        // entriesOffset, so the header is not parsed again.
                        stream = new FileStream(filePath,
                            FileMode.Open, FileAccess.Read, FileShare.Read);
                        loadEntriesFromStream(stream);
                    } catch (Exception) { 
                        //Cannot Load, the caller learns why
                        throw;
                    } finally {
                        if (stream != null) stream.Close();
                    }
                }
                // This stays null when loading was cancelled, so callers must handle a null
                // dictionary.
                retVal = allEntries;
            }
            return retVal;
        }

        
        /// <summary>
        /// Flattens every accession's list in the dictionary's enumeration order.
        /// </summary>
        public List<GeneAnnotationEntry> getAllEntriesAsList() {
            var retVal = new List<GeneAnnotationEntry>();
            var dict = Entries;
            foreach (var pair in dict) {
                retVal.AddRange(pair.Value);
            }
            return retVal;
        }


        /// <summary>
        /// Rebuilds the group key with each protein replaced by its annotation texts in one
        /// namespace, where '|' separates protein groups, ';' separates inferences and ','
        /// separates proteins. For "A,B;C|D" the result is terms(A) + "," + terms(B) + ";" +
        /// terms(C) + "|" + terms(D), where terms(X) joins the distinct texts of X with commas.
        /// Terms and proteins thus share the comma, and a protein without annotations adds only its
        /// separator.
        /// </summary>
        public static String getConcatinatedAnnotationString(String proteinGroupKey, GONamespace nameSpace, IGeneAnnotationProvider provider) {
            StringBuilder retVal = new StringBuilder();
            HashSet<GONamespace> filter = new HashSet<GONamespace>();
            filter.Add(nameSpace);
            var proteinGroups = proteinGroupKey.Split('|');
            for (int i = 0; i < proteinGroups.Length; i++) {//for each protein group (sorted numbers)
                var proteinInferences = proteinGroups[i].Split(';');
                for (int j = 0; j < proteinInferences.Length; j++) {//for each protein inference (concatenation with ',')
                    var proteins = proteinInferences[j].Split(',');
                    for (int k = 0; k < proteins.Length; k++) {//for each protein
                        //get go terms
                        var goTerms = provider.getAnnotation(proteins[k], filter);
                        // A protein's duplicate annotation texts are written once, in the set's
                        // enumeration order.
                        var hash = new HashSet<String>(goTerms.Select((x) => { return x.Annotation; }));


                        // The separator follows the position in the key: the first protein of a
                        // later group gets '|', the first protein of a later inference gets ';',
                        // and any later protein gets ','.
                        if (i > 0 && j == 0 && k == 0)
                            retVal.Append("|");
                        else if (j > 0 && k == 0)
                            retVal.Append(";");
                        else if (k > 0)
                            retVal.Append(",");

                        String comma = "";
                        foreach (var term in hash) {
                            retVal.Append(comma + term);
                            comma = ",";
                        }
                    }
                }
            }
            return retVal.ToString();
        }

        /// <summary>
        /// Returns a new list on every path; an unknown accession gives an empty list, and a null
        /// filter keeps every namespace.
        /// </summary>
        public List<IGeneAnnotation> getAnnotation(string proteinID, HashSet<GONamespace> filter = null) {
            List<IGeneAnnotation> retVal = null;
            var entries = Entries;
            List<GeneAnnotationEntry> o;
            if (entries.TryGetValue(proteinID, out o)) {
                if(filter!=null)
                    retVal = o.Where((x) => { return filter.Contains(x.Namespace); }).Cast<IGeneAnnotation>().ToList();
                else
                    retVal = o.Cast<IGeneAnnotation>().ToList();
            } else {
                retVal = new List<IGeneAnnotation>();
            }
            return retVal;
        }

        /// <summary>
        /// Collects distinct non-empty GO IDs over all namespaces; annotations read without a GO ID
        /// column contribute none.
        /// </summary>
        public HashSet<string> getAllGOIDs(string proteinID) {
            var allAnn = getAnnotation(proteinID);
            HashSet<string> retVal = new HashSet<string>();
            foreach (var ga in allAnn) {
                if (!String.IsNullOrEmpty(ga.OntologyID))
                    retVal.Add(ga.OntologyID);
            }
            return retVal;
        }


        /// <summary>
        /// One annotation of one protein, kept small by storing keys into the parent's two string
        /// dictionaries instead of the strings, and namespace and evidence as single bytes.
        /// </summary>
        public class GeneAnnotationEntry : IGeneAnnotation
        {
            /// <summary>
            /// Placeholder term given when the source has a GO ID column but no term column.
            /// </summary>
            public static readonly string NEEDS_ONTOLOGY = "Requires Ontology";

            private uint annotationKey;
            private byte annotationType;
            private byte evidenceType;

            /// <summary>
            /// Key into the parent's goIDRepository; it only means something when hasGOID is true,
            /// but it is written to the file either way.
            /// </summary>
            private uint idKey;
            private ManagedGeneAnnotationFile parent;
            private bool hasGOID;
            /// <summary>
            /// Not part of the binary record; on load it is set from the accession key of the
            /// enclosing block.
            /// </summary>
            private String proteinAccession;

            internal GeneAnnotationEntry(uint annotationKey, GONamespace ns, GOEvidence evidence, uint? idKey, ManagedGeneAnnotationFile parent) {
                this.annotationKey = annotationKey;
                this.annotationType = (byte)ns;
                this.evidenceType = (byte)evidence;
                // A null idKey leaves hasGOID false, so OntologyID later returns null.
                if (idKey != null) {
                    this.idKey = idKey.Value;
                    hasGOID = true;
                }
                this.parent = parent;
            }

            public String Accession { get { return proteinAccession; } }
            internal void setAccession(String accession) { proteinAccession = accession; }
            public bool NeedsGeneOntology() {
                return Annotation.Equals(NEEDS_ONTOLOGY);
            }
            /// <summary>
            /// The text is looked up in the parent on every call, so the parent's repository must
            /// still hold this key.
            /// </summary>
            public String Annotation { get { return parent.annotationRepository[annotationKey]; } }
            public GONamespace Namespace { get { return (GONamespace)annotationType; } }
            public GOEvidence Evidence { get { return (GOEvidence)evidenceType; } }
            public String OntologyID { get { return hasGOID ? parent.goIDRepository[idKey] : null; } }

            public GOManager.GOTerm getGOTerm() {
                return null;
            }

            /// <summary>
            /// Reads the fields in exactly the order ToByte writes them, so changing one requires
            /// changing the other.
            /// </summary>
            internal GeneAnnotationEntry(Stream stream, ManagedGeneAnnotationFile parent) {
                annotationKey = BinaryConverter.readUInt(stream);
                annotationType = BinaryConverter.readByte(stream);
                evidenceType = BinaryConverter.readByte(stream);
                hasGOID = BinaryConverter.readBool(stream);
                idKey = BinaryConverter.readUInt(stream);
                this.parent = parent;
            }

            /// <summary>
            /// Record layout: annotation key, namespace byte, evidence byte, GO ID flag, GO ID key.
            /// </summary>
            internal byte[] ToByte() {
                var stream = new MemoryStream();
                BinaryConverter.write(stream, BinaryConverter.toByte(annotationKey));
                BinaryConverter.write(stream, BinaryConverter.toByte(annotationType));
                BinaryConverter.write(stream, BinaryConverter.toByte(evidenceType));
                BinaryConverter.write(stream, BinaryConverter.toByte(hasGOID));
                BinaryConverter.write(stream, BinaryConverter.toByte(idKey));
                var retVal = stream.ToArray();
                stream.Close();
                return retVal;
            }
        }

        /// <summary>
        /// Writes to destination plus "tmp" first, so an existing file at destination is replaced
        /// only after the new one is complete.
        /// </summary>
        public void saveAs(String destination) {
            FileStream stream = null;
            String tmpFile = destination + "tmp";
            try {

                stream = new FileStream(tmpFile,
                       FileMode.Create, FileAccess.Write, FileShare.None);
                // filePath is switched to the destination before writing, so later lazy loads and
                // save use the new location.
                filePath = destination;

                saveToStream(stream);
                stream.Close();
                stream = null;
                // File.Move does not overwrite, so an existing destination is deleted first.
                if (File.Exists(destination))
                    File.Delete(destination);
                File.Move(tmpFile, destination);

            } catch {
                // The temporary file is removed and the caller learns of the failure.
                if (stream != null) { try { stream.Close(); } catch { } stream = null; }
                try { if (File.Exists(tmpFile)) File.Delete(tmpFile); } catch { }
                throw;
            } finally {
                if (stream != null)
                    stream.Close();
            }
        }

        /// <summary>
        /// Stream position where the first accession block starts, equal to the header length when
        /// the stream begins at 0; saveToStream and loadFromStream set it, and
        /// loadEntriesFromStream seeks to it.
        /// </summary>
        private long entriesOffset;
        public void saveToStream(Stream stream) {
            // The version that was loaded is overwritten, so a saved file carries the value from
            // Util.getLastEnumEntry.
            version = EnvironmentVariables.Util.getLastEnumEntry<GeneAnnotationFileVersion>();
            // Entries are fetched before anything is written, so an object loaded with only its
            // header reads its entries from filePath here.
            var ann = Entries;
            // Header order: version, name, original file name, organism, description, creation
            // date, change date, annotation texts, GO IDs, each field after the version preceded
            // by its byte length; loadFromStream reads them in this order.
            BinaryConverter.write(stream, BinaryConverter.toByte((int)version));

            byte[] bName = BinaryConverter.toByte(name);
            BinaryConverter.write(stream, BinaryConverter.toByte(bName.Length));
            BinaryConverter.write(stream, bName);

            byte[] oName = BinaryConverter.toByte(originalFileName);
            BinaryConverter.write(stream, BinaryConverter.toByte(oName.Length));
            BinaryConverter.write(stream, oName);

            byte[] org = BinaryConverter.toByte(organism);
            BinaryConverter.write(stream, BinaryConverter.toByte(org.Length));
            BinaryConverter.write(stream, org);

            byte[] desc = BinaryConverter.toByte(description);
            BinaryConverter.write(stream, BinaryConverter.toByte(desc.Length));
            BinaryConverter.write(stream, desc);

            // Both dates must be set, because Value throws on a null DateTime?; every factory and
            // loader here sets them.
            byte[] dc = BinaryConverter.objectToByte(dateCreated.Value);
            BinaryConverter.write(stream, BinaryConverter.toByte(dc.Length));
            BinaryConverter.write(stream, dc);

            byte[] dm = BinaryConverter.objectToByte(dateChanged.Value);
            BinaryConverter.write(stream, BinaryConverter.toByte(dm.Length));
            BinaryConverter.write(stream, dm);

            byte[] ar = BinaryConverter.objectToByte(annotationRepository);
            BinaryConverter.write(stream, BinaryConverter.toByte(ar.Length));
            BinaryConverter.write(stream, ar);

            byte[] ir = BinaryConverter.objectToByte(goIDRepository);
            BinaryConverter.write(stream, BinaryConverter.toByte(ir.Length));
            BinaryConverter.write(stream, ir);


            // Count of accession blocks, which loadFromStream stores as nrOfEntries.
            BinaryConverter.write(stream, BinaryConverter.toByte(ann.Count));

            entriesOffset = stream.Position;

            // Each block holds the accession's byte length and bytes, the record count, then the
            // records.
            foreach (var pair in ann) {
                if (pair.Value != null && pair.Value.Count > 0) {
                    var k = BinaryConverter.toByte(pair.Key);
                    BinaryConverter.write(stream, BinaryConverter.toByte(k.Length));
                    BinaryConverter.write(stream, k);
                    BinaryConverter.write(stream, BinaryConverter.toByte(pair.Value.Count));
                    foreach (var e in pair.Value) {
                        BinaryConverter.write(stream, e.ToByte());
                    }
                }
            }
        }

        /// <summary>
        /// Needs a seekable stream, because it jumps to entriesOffset wherever the stream currently
        /// is.
        /// </summary>
        private void loadEntriesFromStream(Stream stream) {
            stream.Position = entriesOffset;
            // Because the flag is reset here, a CancelLoading call made before a load starts has
            // no effect.
            loadingCanceled = false;
            var entries = new Dictionary<string, List<GeneAnnotationEntry>>(nrOfEntries);

            // Cancellation is checked between accession blocks, never inside one, so each block is
            // read completely.
            for (int i = 0; i < nrOfEntries && !loadingCanceled; i++) {
                int lK = BinaryConverter.readInt(stream);
                String k = BinaryConverter.readString(stream, lK);
                int l = BinaryConverter.readInt(stream);
                List<GeneAnnotationEntry> lst = new List<GeneAnnotationEntry>(l);
                for (int j = 0; j < l; j++) {
                    var entry = new GeneAnnotationEntry(stream, this);
                    entry.setAccession(k);
                    lst.Add(entry);
                }
                if (DataEntriesLoading != null)
                    DataEntriesLoading(this, new Tuple<int,int>(i,nrOfEntries));
                // A repeated accession key replaces the list of the earlier block.
                entries[k] = lst;
            }
            // A cancelled load throws away the partial dictionary and leaves allEntries null.
            if (loadingCanceled) { 
                allEntries = null; 
            } else {
                allEntries = entries;
            }
            if (FinishedLoading != null && !loadingCanceled)
                FinishedLoading(this, null);
        }

        /// <summary>
        /// Entries are dropped only when filePath is set, so objects built from text and never
        /// saved keep their only copy.
        /// </summary>
        public void ClearEntries() {
            lock (ENTRIESLOCK) {
                if (filePath != null)
                    allEntries = null;
            }
        }

        private bool loadingCanceled = false;

        /// <summary>
        /// A running loadEntriesFromStream stops at its next block.
        /// </summary>
        public void CancelLoading() {
            loadingCanceled = true;
        }





        /// <summary>
        /// Creates the ManagedGeneAnnotationFile from a Stream. If manager is null, the information is loaded into a new instance.
        /// </summary>
        /// <param name="stream">Stream with data</param>
        /// <param name="onlyHeader">if true, only loads the header.</param>
        /// <param name="manager">if not null, this object is used to store the data.</param>
        /// <returns></returns>
        public static ManagedGeneAnnotationFile loadFromStream(Stream stream, bool onlyHeader, ManagedGeneAnnotationFile manager = null) {
            // The path constructor passes itself as the target, while load passes null and gets a
            // blank instance filled.
            if (manager == null)
                manager = new ManagedGeneAnnotationFile();

            manager.version = (GeneAnnotationFileVersion)BinaryConverter.readInt(stream);
            var curLength = BinaryConverter.readInt(stream);
            manager.name = BinaryConverter.readString(stream, curLength);

            curLength = BinaryConverter.readInt(stream);
            manager.originalFileName = BinaryConverter.readString(stream, curLength);

            curLength = BinaryConverter.readInt(stream);
            manager.organism = BinaryConverter.readString(stream, curLength);

            curLength = BinaryConverter.readInt(stream);
            manager.description = BinaryConverter.readString(stream, curLength);

            curLength = BinaryConverter.readInt(stream);
            manager.dateCreated = (DateTime)BinaryConverter.readObject(stream, curLength, typeof(DateTime));

            curLength = BinaryConverter.readInt(stream);
            manager.dateChanged = (DateTime)BinaryConverter.readObject(stream, curLength, typeof(DateTime));

            curLength = BinaryConverter.readInt(stream);
            manager.annotationRepository = (Dictionary<uint, string>)BinaryConverter.readObject(stream, curLength, typeof(Dictionary<uint, string>));

            curLength = BinaryConverter.readInt(stream);
            manager.goIDRepository = (Dictionary<uint, string>)BinaryConverter.readObject(stream, curLength, typeof(Dictionary<uint, string>));

            manager.nrOfEntries = BinaryConverter.readInt(stream);

            // Remembered so the entries can be read later from a reopened stream without parsing
            // the header again.
            manager.entriesOffset = stream.Position;

            if (!onlyHeader) {
                manager.loadEntriesFromStream(stream);
            }
            return manager;
        }

        
        /// <summary>
        /// Unlike the path constructor, this keeps the path as given, without turning slashes into
        /// backslashes.
        /// </summary>
        public static ManagedGeneAnnotationFile load(String path, bool onlyHeader) {
            Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            // With onlyHeader true, the entries are read later by reopening filePath.
            var m = loadFromStream(stream, onlyHeader);
            m.filePath = path;
            stream.Close();
            return m;
        }






        /// <summary>
        /// opens a .gaf file according to http://geneontology.org/page/go-annotation-file-formats
        /// </summary>
        /// <param name="path">Path to a .gaf file</param>
        /// <returns></returns>
        public static ManagedGeneAnnotationFile CreateFromGAF(String path) {
            // Makes two passes over the file: the first collects the leading '!' lines as the
            // description, the second parses the annotation rows.
            StreamReader reader = new StreamReader(path);
            String l = "";
            StringBuilder comment = new StringBuilder();
            String sep = "";
            // Stops at the first line that does not start with '!', so only the leading block
            // becomes the description.
            while ((l = reader.ReadLine()) != null && l.StartsWith("!")) {//skip comment lines (!)
                // Each '!' in the first line is removed and each '!' in later lines becomes a
                // newline, so "!a" followed by "!b" gives "a", a newline, then "b".
                comment.Append(l.Replace("!", sep));
                sep = Environment.NewLine;
            }
            //need to start again with the first line because we read way too much;
            reader.Close();
            reader = new StreamReader(path);
            // GAF settings: accession from column 1, no term column so every term becomes
            // NEEDS_ONTOLOGY, namespace from column 8, evidence from column 6, GO ID from column
            // 4, no header line, and '!' lines skipped.
            ManagedGeneAnnotationFile retVal = createFromStreamReader(reader, '\t', 1, -1, 8, 6, 4, false, true);
            reader.Close();
            // Name is not set here, unlike in CreateFromGeneric, so it stays empty.
            retVal.originalFileName = path;
            retVal.description = comment.ToString();
            retVal.dateCreated = DateTime.Now;
            retVal.dateChanged = DateTime.Now;
            return retVal;
        }

        public static ManagedGeneAnnotationFile CreateFromGeneric(String path, char seperator, int proteinIDColumn, int termColumn, int nameSpaceColumn, int evidenceColumn = -1, int goIDColumn = -1, bool hasHeader = true) {
            // A .gaf extension in any letter case ignores the given column settings and uses the
            // GAF layout.
            if (path.ToLower().EndsWith(".gaf")) {
                return CreateFromGAF(path);
            }
            StreamReader reader = new StreamReader(path);
            ManagedGeneAnnotationFile retVal = createFromStreamReader(reader, seperator, proteinIDColumn, termColumn, nameSpaceColumn, evidenceColumn, goIDColumn, hasHeader);
            retVal.originalFileName = path;
            retVal.name = EnvironmentVariables.FileUtil.getFileName(path, true);
            reader.Close();
            return retVal;
        }


        private static ManagedGeneAnnotationFile createFromStreamReader(StreamReader reader, char seperator, int proteinIDColumn,
                                int termColumn, int nameSpaceColumn, int evidenceColumn = -1, int goIDColumn = -1, bool hasHeader = true, bool isGAF = false) {

            ManagedGeneAnnotationFile retVal = new ManagedGeneAnnotationFile();
            retVal.dateCreated = DateTime.Now;
            retVal.dateChanged = DateTime.Now;
            // Entries live in memory only; filePath stays null until saveAs.
            retVal.allEntries = new Dictionary<string, List<GeneAnnotationEntry>>();


            // A header line is read and discarded.
            String l = hasHeader ? reader.ReadLine() : null;

            Dictionary<String, uint> reverseAnnotationRepository = new Dictionary<string, uint>();
            Dictionary<String, uint> reverseGoIDRepository = new Dictionary<string, uint>();

            while ((l = reader.ReadLine()) != null) {
                // Comment lines are skipped only for GAF input; in other files such lines are
                // parsed as data.
                if ((isGAF && !l.StartsWith("!")) || !isGAF) {
                    String[] split = l.ContextSplit(seperator);
                    String accID = split[proteinIDColumn];
                    String term = "Unknown";
                    // The term comes from the term column when one is given, is the NEEDS_ONTOLOGY
                    // placeholder when only a GO ID column is given, and is "Unknown" otherwise.
                    if (termColumn >= 0) {
                        term = split[termColumn];
                    } else if(termColumn < 0 && goIDColumn >= 0) {
                        term = GeneAnnotationEntry.NEEDS_ONTOLOGY;
                    }


                    // Identical texts share one key, so each distinct term is stored once.
                    uint annKey = checkRepository(term, retVal.annotationRepository, reverseAnnotationRepository);

                    GONamespace gons = GONamespace.Unknown;
                    if (nameSpaceColumn >= 0) {
                        gons = parseNamespace(split[nameSpaceColumn]);
                    }
                    GOEvidence evi = GOEvidence.Unknown;
                    if (evidenceColumn >= 0) {
                        // A failed TryParse leaves the enum's zero value in evi, so it is reset to
                        // Unknown; matching ignores case.
                        if(!Enum.TryParse<GOEvidence>(split[evidenceColumn], true, out evi)) {
                            evi = GOEvidence.Unknown;
                        }
                    }
                    String goIDString = goIDColumn >= 0 ? split[goIDColumn] : null;
                    uint? goID = null;
                    if (goIDString != null) {
                        // GO IDs are interned the same way but in their own key space, which also
                        // starts at 0.
                        uint i = checkRepository(goIDString, retVal.goIDRepository, reverseGoIDRepository);
                        goID = i;
                    }

                    GeneAnnotationEntry newElement = new GeneAnnotationEntry(annKey, gons, evi, goID, retVal);
                    newElement.setAccession(accID);
                    var lst = new List<GeneAnnotationEntry>();
                    // Rows of the same accession are appended to one list in file order.
                    if (!retVal.allEntries.TryGetValue(accID, out lst)) {
                        lst = new List<GeneAnnotationEntry>();
                        retVal.allEntries[accID] = lst;
                    }
                    lst.Add(newElement);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Assigns keys 0, 1, 2 in first-seen order, so "x", "y", "x" get 0, 1, 0. The key is the
        /// reverse map's count, so both maps must be filled only through this method.
        /// </summary>
        private static uint checkRepository(String value, Dictionary<uint, String> repository, Dictionary<String, uint> reverseRepository) {
            uint annKey = 0;
            if (!reverseRepository.TryGetValue(value, out annKey)) {
                annKey = (uint)reverseRepository.Count;
                reverseRepository[value] = annKey;
                repository[annKey] = value;
            }
            return annKey;
        }


        /// <summary>
        /// Lowercases the value and first tries the GONamespace member names, ignoring case, so
        /// "process" gives Process.
        /// </summary>
        public static GONamespace parseNamespace(String ns) {
            ns = ns.ToLower();
            GONamespace gonns = GONamespace.Unknown;

            // Otherwise a value starting with c, p or f, or one of the full GO names, picks the
            // namespace, e.g. "biological_process" gives Process; with no match the result is what
            // the failed TryParse left, the enum's zero value.
            if (!Enum.TryParse<GONamespace>(ns, true, out gonns)) {
                if (ns.StartsWith("c") || ns.Equals("cellular_component")) {
                    gonns = GONamespace.Component;
                } else if (ns.StartsWith("p") || ns.Equals("biological_process")) {
                    gonns = GONamespace.Process;
                } else if (ns.StartsWith("f") || ns.Equals("molecular_function")) {
                    gonns = GONamespace.Function;
                }
            }
            return gonns;
        }

        /// <summary>
        /// Same as ClearEntries, so the entries of an object without a file path are kept.
        /// </summary>
        public void Flush() {
            ClearEntries();
        }
    }
}
