/*
 * Manages one kit: a table of transitions separated by tabs, plus string meta data, held in a
 * VersionableKitFile that keeps several named versions. A manager comes either from the path
 * constructor, which loads an existing file under a lock shared by every instance, or from build,
 * which turns transition dictionaries into header and data lines. Most getters read the meta data
 * of versionFile and return a default when it is null. export streams the kit through
 * getKitReader, keeps and renames columns through prepareHeaderForExport and filterCells, and
 * appends FASTA meta columns. update, setThisVersionAsFactoryVersion and deleteVersion change
 * versionFile and then refresh defaultVersion.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Windows.Forms;
using System.Text;


using DataImportGridNS;

using ProteomicsTransferObjects;
using EnvironmentVariables;
using KitFilePackageManagement.FileFormatVersions;
using ProteomicsTools.Parser.Fasta;
using ReaderInterface;
using ProteomicsTools.TransferObjects;
using ProteomicsTools.Data;
using Digestion;
using EnumMTFKeys = ProteomicsTools.Data.TransitionMeasurement.EnumMTFKeys;

namespace KitFilePackageManagement
{
    public class KitFileManager
    {
        /// <summary>
        /// Progress payload for RowsExported. In export, Total is the number of rows buffered for
        /// writing and Exported counts from 1 up to Total, one event per written row.
        /// </summary>
        public class RowExportArguments
        {
            public readonly int Exported;
            public readonly int Total;
            public RowExportArguments(int exported, int total)
            {
                this.Exported = exported;
                this.Total = total;
            }
        }

        /// <summary>
        /// Raised after each row is written. FinishedExport is raised from export's finally block,
        /// so listeners get it whether the export completed or an exception was caught.
        /// </summary>
        public event EventHandler<RowExportArguments> RowsExported;
        public event EventHandler FinishedExport;

        /// <summary>
        /// Cell separator used both to split header and data lines and to join them again when kit
        /// data is built or exported.
        /// </summary>
        public static readonly char KITSEPARATOR = '\t';

        /// <summary>
        /// Meta-data key names stored in the kit's string dictionary. Some values contain spaces,
        /// and COMMENT maps to the key text COMMENTS, so code must compare against the constant's
        /// value, not its name.
        /// </summary>
        public static readonly string STATUS = "STATUS";
        public static readonly string DATE = "DATE";
        public static readonly string NAME = "NAME";
        public static readonly string PPC = "PPC";
        public static readonly string EXPORTVERSION = "EXPORTVERSION";
        public static readonly string READONLY = "READONLY";
        public static readonly string COMMENT = "COMMENTS";
        public static readonly string LICENSE = "LICENSE";
        public static readonly string TYPE = "TYPE";
        public static readonly string METHODTYPE = "METHODTYPE";
        public static readonly string MODIFIED = "MODIFIED";
        public static readonly string REFINEMENTOPTIONS = "REFINEMENT OPTIONS";
        public static readonly string REFINEMENTRUNS = "RUNS USED";
        public static readonly string LOCKPEPTIDECOUNT = "LOCK PEPTIDES";
        public static readonly string QC_GUIXML_CODE = "QC GUI XML CODE";
        public static readonly string QCPEPTIDES = "QC PEPTIDES";
        public static readonly string REPORTS = "REPORTS";
        public static readonly string REFINEMENTBASEFILE = "REFINEMENTBASEFILE";

        public static readonly string REFINEMENTBASEPANEL_UNIQUEID = "REFINEMENTBASEPANEL_UNIQUEID";

        public static readonly string ISREFINEMENTKIT = "ISREFINEMENTKIT";

        public static readonly string FACTORYVERSION = "FACTORYVERSION";

        public static readonly string IDCOLUMNS = "ID_COLUMNS";
       

        /// <summary>
        /// Static, so loadData in every KitFileManager in the process takes the same lock, not one
        /// per instance.
        /// </summary>
        protected static readonly object LOCK = new object();

        /// <summary>
        /// Lazily filled cache for getDefaultColumnsForFragmentID; stays null until the first call.
        /// </summary>
        private static string[] fragmentIDColumns = null;

        /// <summary>
        /// Builds a fresh set on each call holding all 22 string key constants declared above, so a
        /// caller may add or remove entries without affecting other callers.
        /// </summary>
        public static HashSet<string> getBasicMetaKeys()
        {
            HashSet<string> keys = new HashSet<string>();

            keys.Add(STATUS);
            keys.Add(DATE);
            keys.Add(NAME);
            keys.Add(PPC);
            keys.Add(EXPORTVERSION);
            keys.Add(READONLY);
            keys.Add(COMMENT);
            keys.Add(LICENSE);
            keys.Add(TYPE);
            keys.Add(METHODTYPE);
            keys.Add(MODIFIED);
            keys.Add(REFINEMENTOPTIONS);
            keys.Add(REFINEMENTRUNS);
            keys.Add(LOCKPEPTIDECOUNT);
            keys.Add(QC_GUIXML_CODE);
            keys.Add(QCPEPTIDES);
            keys.Add(REPORTS);
            keys.Add(REFINEMENTBASEFILE);
            keys.Add(REFINEMENTBASEPANEL_UNIQUEID);
            keys.Add(ISREFINEMENTKIT);
            keys.Add(FACTORYVERSION);
            keys.Add(IDCOLUMNS);
            return keys;
        }

        /// <summary>
        /// Builds the array of 11 transition keys on the first call and returns that same cached
        /// array from then on. Every caller gets the same instance, so writing into it changes what
        /// later callers see.
        /// </summary>
        public static string[] getDefaultColumnsForFragmentID() 
        {
            if (fragmentIDColumns == null) 
            {
                List<String> cols = new List<string>();
                
                // PRODUCT M/Z
                cols.Add(EnumMTFKeys.TR_PRODUCT_MZ.ToString());
                
                // SEQUENCE   
                cols.Add(EnumMTFKeys.TR_SEQUENCE.ToString());
                // MODIFIED SEQUENCE
                cols.Add(EnumMTFKeys.TR_SEQUENCE_MODIFIED.ToString());
                // MODIFICATION
                cols.Add(EnumMTFKeys.TR_MODIFICATIONS.ToString());
                // LMD
                cols.Add(EnumMTFKeys.TR_LIGHT_MODIFIED_DELTA_MASS.ToString()); 
                // HMD
                cols.Add(EnumMTFKeys.TR_HEAVY_MODIFIED_DELTA_MASS.ToString());
                // REL AREA
                cols.Add(EnumMTFKeys.TR_HEAVY_LIGHT_QUANTIFIER.ToString());
                // PRECURSOR    
                cols.Add(EnumMTFKeys.TR_PRECURSOR_MZ.ToString());
                // CHARGE
                cols.Add(EnumMTFKeys.TR_CHARGE.ToString());
                // PRODUCT SERIES
                cols.Add(EnumMTFKeys.TR_ION_SERIES.ToString());
                // PRODUCT NUMBER
                cols.Add(EnumMTFKeys.TR_ION_NUMBER.ToString());

                // The list's order becomes the array's order: product m/z first, ion number last.
                fragmentIDColumns = cols.ToArray();                
            }

            return fragmentIDColumns;
        }

        /// <summary>
        /// Used only by build and loadVersion, which set versionFile and filePath themselves.
        /// loadVersion does not set synonymeHandler, so fixHeader passes headers through unchanged
        /// on such managers.
        /// </summary>
        private KitFileManager()
        {
        }

        private string filePath;
        /// <summary>
        /// Null when the constructor's path did not exist. Many methods then fall back to KitFileV1
        /// reading filePath, or return null or defaults.
        /// </summary>
        protected VersionableKitFile versionFile;
        /// <summary>
        /// Version name captured at load and after each update, factory marking or delete.
        /// getDefaultVersion returns this stored value, while getSelectedVersion asks versionFile
        /// each time.
        /// </summary>
        protected string defaultVersion;

        SynonymeHandler synonymeHandler;


        /// <summary>
        /// loadData runs before filePath is assigned. A missing file leaves versionFile null and
        /// IsValid false. An existing file that is not a kit makes loadData throw, so the
        /// constructor fails and no manager is returned.
        /// </summary>
        public KitFileManager(string destination)
        {
            synonymeHandler = TELVOTROKitFileColumnInfo.getInstance();
            loadData(destination);
            filePath = destination;
        }

        public Versions getKitFileTypeVersion() 
        {            
            // Reports VKV1 when no versionable file was loaded.
            return this.versionFile != null ? this.versionFile.FileTypeVersion : Versions.VKV1;
        }


        /// <summary>
        /// Virtual so subclasses can change loading. The whole check-and-load runs under the static
        /// LOCK.
        /// </summary>
        protected virtual void loadData(string src)
        {
            lock (LOCK)
            {
                if (File.Exists(src))
                {
                    if (VersionableKitFile.isKit(src))
                    {
                        versionFile = new VersionableKitFile(src);
                        defaultVersion = versionFile.getVersion();
                    }
                    else
                    {
                        // Only an existing non-kit file reaches this; a path that does not exist
                        // is silently ignored.
                        throw new VersionNotSupportedException("Selected File is not a valid Kit format");
                    }
                }
            }
        }

        public static bool isValidKit(string src)
        {
            return VersionableKitFile.isKit(src);
        }

        /// <summary>
        /// Reads a version-one kit through KitFileV1 line by line, maps the first line's column
        /// names through fixHeader, wraps the lines and the V1 dictionary in a VersionableKitFile,
        /// and writes it back over src. A failure while reading or building returns null. If only
        /// the save fails, the built file is still returned.
        /// </summary>
        private VersionableKitFile loadVersion1(string src)
        {
            VersionableKitFile file = null;

            try
            {
                IReader reader = KitFileV1.getKitReader(src);
                List<String> data = new List<string>();

                // read header
                string line = fixHeader(reader.ReadLine());
                data.Add(line);
                // read entries
                while ((line = reader.ReadLine()) != null)
                {
                    data.Add(line);
                }
                file = new VersionableKitFile(data, KitFileV1.getDictionary(src));
                file.saveAs(src);
            }
            catch (Exception)
            {
            }

            return file;
        }

        /// <summary>
        /// Rewrites each tab-separated header cell with synonymeHandler.parse, keeping the original
        /// cell when parse returns null. Example: header "a\tb" where parse("a") gives "X" and
        /// parse("b") gives null becomes "X\tb". The separator starts empty so no leading tab is
        /// written.
        /// </summary>
        protected string fixHeader(string header)
        {
            string newHeader = "";

            // convert synonymes to known columns
            if (synonymeHandler != null)
            {
                string seperator = "";
                foreach (string col in header.Split(KITSEPARATOR))
                {
                    string parsedCol = synonymeHandler.parse(col);
                    newHeader += seperator + (parsedCol != null ? parsedCol : col);
                    seperator = KITSEPARATOR + "";
                }
            }
            else
            {
                newHeader = header;
            }

            return newHeader;
        }


        /// <summary>
        /// Creates a new version/revision of this kit. If the current state is still satisfactory just call save() to update this kit.
        /// </summary>
        /// <param name="metaData">If null the already present meta data will be used otherwise the version file will be created with the new data!</param>
        public void update(List<Dictionary<EnumMTFKeys, object>> transitions = null, Dictionary<string, string> metaData = null, bool updateWithoutRemove = false, string[] newIDColumns = null, string versionName = null)
        {
            // A null transitions list passes null data through to versionFile.update. A null
            // metaData passes a copy of the current meta, so the new version carries the existing
            // meta. defaultVersion is re-read afterwards so it names the version the update
            // produced.
            List<string> dataList = transitions != null ? buildDataFromDictionary(transitions): null;
            versionFile.update(dataList, metaData == null ? this.getMetaData() : metaData, updateWithoutRemove, newIDColumns, versionName);
            this.defaultVersion = versionFile.getVersion();

        }

        /// <summary>
        /// Asks versionFile for the name the next version will get, stores it under FACTORYVERSION
        /// in a meta copy, then creates that version under that very name. The new version
        /// therefore records itself as the factory version.
        /// </summary>
        public void setThisVersionAsFactoryVersion() 
        {
            Dictionary<string, string> meta = getMetaData();

            string factoryVersion = versionFile.getNewVersionName();

            meta[KitFileManager.FACTORYVERSION] = factoryVersion;

            versionFile.update(null, meta, factoryVersion, false);
            this.defaultVersion = versionFile.getVersion();
        }

        /// <summary>
        /// Works in two passes. First it collects every key that has a usable value (see
        /// checkEntry) in at least one transition. It then writes one header line and one line per
        /// transition, both walking the same set, so cells stay aligned with the header. Example:
        /// {A:1, B:""} and {A:2, C:3} give header A and C, and rows "1\t" + NaN text and "2\t3". B
        /// is dropped because no transition has a usable value for it.
        /// </summary>
        private List<string> buildDataFromDictionary(List<Dictionary<EnumMTFKeys, object>> transitions)
        {

            HashSet<EnumMTFKeys> activeHeader = new HashSet<EnumMTFKeys>();
            List<string> dataList = new List<string>();

            foreach (Dictionary<EnumMTFKeys, object> transition in transitions)
            {
                EnumMTFKeys[] keys = transition.Keys.ToArray<EnumMTFKeys>();
                foreach (EnumMTFKeys key in keys)
                {
                    if (checkEntry(transition, key))
                    {
                        activeHeader.Add(key);
                    }
                }
            }

            // build header
            string header = "";
            string H_seperator = "";

            foreach (EnumMTFKeys key in activeHeader)
            {
                header = header + (H_seperator + key.ToCSVCell(KitFileManager.KITSEPARATOR + ""));
                H_seperator = KitFileManager.KITSEPARATOR + "";
            }
            dataList.Add(header);

            foreach (Dictionary<EnumMTFKeys, object> transition in transitions)
            {
                string line = "";
                string seperator = "";

                foreach (EnumMTFKeys key in activeHeader)
                {
                    string cell = null;

                    // A key active in some transitions but unusable in this one is written as the
                    // text of double.NaN, which checkEntry treats as missing again when data is
                    // rebuilt.
                    cell = checkEntry(transition, key) ? transition[key].ToCSVCell(KitFileManager.KITSEPARATOR + "") : double.NaN.ToString();
                    line = line + seperator + cell;
                    seperator = KitFileManager.KITSEPARATOR + "";
                }
                dataList.Add(line);
            }
            return dataList;
        }

        /// <summary>
        /// True only if the key exists, its value is not null, and the value's text is neither
        /// empty nor the text of double.NaN. A stored NaN therefore counts as absent.
        /// </summary>
        private bool checkEntry(Dictionary<EnumMTFKeys, object> dic, EnumMTFKeys key)
        {

            return dic.ContainsKey(key) && dic[key] != null && !String.IsNullOrEmpty(dic[key].ToString()) && !dic[key].ToString().Equals(double.NaN.ToString());
        }

        public bool IsValid
        {
            get { return versionFile != null; }
        }

        /// <summary>
        /// Uses versionFile's reader, unbuffered when buffered is false, or the KitFileV1 reader on
        /// filePath when nothing versionable is loaded. It then stamps the reader with source data.
        /// getUniqueID throws when filePath is null or the file does not exist, so an unsaved kit
        /// cannot hand out a reader.
        /// </summary>
        public IReader getKitReader(bool buffered = true)
        {
            IReader reader = null;
            if (versionFile != null)
            {
                reader = versionFile.getDataReader(buffered);
            }
            else
            {
                reader = KitFileV1.getKitReader(filePath);
            }



            if (reader != null)
            {
                reader.setSource(getUniqueID());
                reader.setSourcePath(filePath);
                reader.setSourceName(getKitName());
                reader.setSourceUsedSoftwareVersion(getExportVersion());
                reader.setSourceType(getKitType() + "");
            }
            return reader;
        }

        /// <summary>
        /// Passes false where getUsedFASTAWithoutProteinData passes true. Unlike that method, it
        /// prints any exception and returns null; export relies on this and treats null as "no
        /// FASTA files".
        /// </summary>
        public Tuple<DigestOptions[], ManagedFASTAFile[]> getUsedFASTAFiles()
        {
            if (versionFile != null)
            {
                try
                {
                    return versionFile.getAttachedFASTAFiles(false);
                }
                catch(Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
            return null;
        }

        public Tuple<DigestOptions[], ManagedFASTAFile[]> getUsedFASTAWithoutProteinData()
        {
            if (versionFile != null)
            {
                return versionFile.getAttachedFASTAFiles(true);
            }
            return null;
        }

        /// <summary>
        /// Retrieves the GeneAnnotation attached to this Kit.
        /// If loadOnlyHeader == true the attached GeneAnnotations will only have their headers, other
        /// wise they will also have the content of the GeneAnnotationFile.
        /// </summary>
        public ManagedGeneAnnotationFile[] getUsedGeneAnnotationFiles(bool loadOnlyHeader)
        {
            if (versionFile != null)
            {
                return versionFile.getAttachedGeneAnnotations(loadOnlyHeader);
            }
            return null;
        }

        public bool hasProteinInferenceInformation()
        {
            return versionFile != null && versionFile.hasProteinInferenceInformation();
        }

        public bool hasGeneAnnotation()
        {
            return versionFile != null && versionFile.hasGeneAnnotation();
        }

        /// <summary>
        /// Builds a new dictionary entry by entry. Changes a caller makes to the copy do not reach
        /// versionFile's meta.
        /// </summary>
        private Dictionary<string, string> copyDictionary(Dictionary<string, string> dic)
        {
            Dictionary<string, string> m = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> kvp in dic)
            {
                m[kvp.Key] = kvp.Value;
            }
            return m;
        }

        /// <summary>
        /// Every call returns a fresh copy, so edits must be saved through update to persist.
        /// Methods such as isPRM that call this twice build two copies.
        /// </summary>
        public Dictionary<string, string> getMetaData()
        {
            Dictionary<string, string> meta = new Dictionary<string, string>();
            if (versionFile != null)
            {
                meta = versionFile.getMetaData();
            }
            else
            {
                // Without a loaded versionable file, the meta data is read from the version-one
                // dictionary at filePath.
                meta = KitFileV1.getDictionary(filePath);
            }

            if (meta != null)
            {
                meta = this.copyDictionary(meta); // copy values!
            }
            return meta;
        }

        public void setIcon(System.Drawing.Image ico)
        {
            if (versionFile != null)
            {
                versionFile.setIconImage(ico);
            }
        }

        public bool HasExtensiveMeta()
        {
            return this.versionFile != null && this.versionFile.hasExtensiveMeta();
        }

        public void setExtensiveMetaData(Dictionary<string, string> extensiveMeta)
        {
            if (versionFile != null)
            {
                versionFile.setExtensiveMetaData(extensiveMeta);
            }
        }

        public Dictionary<string, string> getExtensiveMetaData()
        {
            // Returns an empty dictionary, not null, when there is no file or no extensive meta,
            // so getAllCombinedMeta can iterate it directly.
            if (this.versionFile != null && this.versionFile.hasExtensiveMeta())
            {
                return this.versionFile.getExtensiveMeta();
            }
            else
            {
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Merges normal meta first and extensive meta second, so on a shared key the extensive
        /// value wins. Example: NAME=a in normal and NAME=b in extensive gives NAME=b.
        /// </summary>
        public Dictionary<string, string> getAllCombinedMeta() 
        {
            Dictionary<string, string> combMeta = new Dictionary<string, string>();

            Dictionary<string, string> normalMeta = this.getMetaData();
            Dictionary<string, string> extensiveMeta = this.getExtensiveMetaData();

            foreach (KeyValuePair<string, string> kvp in normalMeta)
            {
                combMeta[kvp.Key] = kvp.Value;
            }

            foreach (KeyValuePair<string, string> kvp in extensiveMeta)
            {
                combMeta[kvp.Key] = kvp.Value;
            }

            return combMeta;
        }


        public void setGeneAnnotationData(ManagedGeneAnnotationFile[] annotations)
        {
            if (this.versionFile != null)
            {
                this.versionFile.setGeneAnnotationData(annotations);
            }
        }


        /// <summary>
        /// Repeats the single options object once per file, so the arrays have equal length and the
        /// overload's size check passes.
        /// </summary>
        public void setFastaData(ManagedFASTAFile[] fastaFiles, DigestOptions digestOptions)
        {
            DigestOptions[] digestOptionsList = new DigestOptions[fastaFiles.Length];

            for (int i = 0; i < fastaFiles.Length; i++)
            {
                digestOptionsList[i] = digestOptions;
            }
            setFastaData(fastaFiles, digestOptionsList);
        }


        /// <summary>
        /// Throws only when there are fewer options than files; extra options are accepted. Without
        /// a loaded versionable file the call does nothing, and the check is skipped too.
        /// </summary>
        public void setFastaData(ManagedFASTAFile[] fastaFiles, DigestOptions[] digestOptions)
        {
            if (versionFile != null)
            {
                if (fastaFiles.Length > digestOptions.Length)
                {
                    throw new ArgumentException("the two provided arrays must be of the same size");
                }
                versionFile.setFastaData(fastaFiles, digestOptions);
            }
        }

        /// <summary>
        /// Writes the current version to dest as tab-separated text. Rows are first collected in
        /// memory so the progress total is known, then written one by one. Any exception is printed
        /// to the console and not rethrown. The finally block closes both streams and always raises
        /// FinishedExport.
        /// </summary>
        public void export(string dest, Dictionary<EnumMTFKeys, string> exportColumnNames = null)
        {
            IReader reader = null;
            StreamWriter writer = null;

            try
            {
                Tuple<DigestOptions[], ManagedFASTAFile[]> fastas = getUsedFASTAFiles();

                // From here usedFastas is never null; missing FASTA data becomes an empty array.
                ManagedFASTAFile[] usedFastas = fastas != null ? fastas.Item2 : new ManagedFASTAFile[0];
                Dictionary<String, ParsedHeader> parsedHeaderRepository = new Dictionary<string,ParsedHeader>();

                reader = getKitReader(false);
                // The header is split on KITSEPARATOR only, the same as the data lines below use
                // ContextSplit('\t'), so a header name with a space stays one cell.
                string[] header = reader.ReadLine().Split(KITSEPARATOR);

                // Stays -1 unless the kit has FASTA files and a column that parses as
                // ANNOT_FASTA_IDPICKER_ID. -1 turns off every FASTA meta lookup below.
                int idPickerIDColumn = -1;
                // prepare header: remove duplictaes, troublemakers e.g. gene, protein
                bool[] exportHeader = prepareHeaderForExport(exportColumnNames, header, usedFastas != null && usedFastas.Length > 0, out idPickerIDColumn);

                // gather available FASTA-Meta which matches the current columns
                HashSet<string> fastaMetaColumns = idPickerIDColumn < 0 ? new HashSet<string>() : getFASTAMetaColumns(usedFastas);

                writer = new StreamWriter(dest);
                // The output header is the kept and renamed kit columns followed by one column per
                // FASTA meta keyword. addFastaMetaData appends the data cells in the same set
                // order.
                writer.WriteLine(addFastaMetaHeader(filterCells(header, exportHeader), fastaMetaColumns, exportColumnNames));

                string line = ""; 
                int counter = 0;

                List<String> exportList = new List<String>();

                while ((line = reader.ReadLine()) != null)
                {
                    // Only the data lines are split with ContextSplit; the header above is split
                    // with plain Split.
                    string[] cells = line.ContextSplit('\t');

                    // FASTA meta is looked up only for rows with the full column count when an ID
                    // column exists. parsedHeaderRepository caches the result per ID, so each ID
                    // is resolved once per export.
                    ParsedHeader meta = idPickerIDColumn < 0 || cells.Length != exportHeader.Length ? null : this.getParsedHeader(cells[idPickerIDColumn], usedFastas, parsedHeaderRepository);


                    // check clear header to see if there are the same columns in this transition line as in the header!
                    if (cells.Length == exportHeader.Length)
                    {
                        exportList.Add(addFastaMetaData(filterCells(cells, exportHeader), fastaMetaColumns, meta));
                    }
                }

                // Writing is separated from reading so RowsExported can report a fixed total.
                // Example: 3 buffered rows raise (1,3), (2,3), (3,3).
                foreach (string toExport in exportList)
                {
                    writer.WriteLine(toExport);
                    ++counter;
                    OnRowsExported(counter, exportList.Count);
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }

                if (writer != null)
                {
                    writer.Close();
                }

                OnExportFinished();
            }
        }

        /// <summary>
        /// Keeps the first entry seen for each ID string built by getEntryIDString; later entries
        /// with the same string are discarded. Entries missing all ID fields, or holding null in
        /// all of them, share one string, so only the first of them survives. The result comes from
        /// the buffer's values.
        /// </summary>
        public static List<Dictionary<EnumMTFKeys, object>> removeDuplicates(List<Dictionary<EnumMTFKeys, object>> data, EnumMTFKeys[] idFields)
        {
            Dictionary<String, Dictionary<EnumMTFKeys, object>> buffer = new Dictionary<string, Dictionary<EnumMTFKeys, object>>();

            foreach (Dictionary<EnumMTFKeys, object> entry in data)
            {
                String idKey = getEntryIDString(entry, idFields);
                if (!buffer.ContainsKey(idKey))
                {
                    buffer[idKey] = entry;
                }
            }
            return buffer.Values.ToList<Dictionary<EnumMTFKeys, object>>();
        }

        /// <summary>
        /// Appends the text of each present, non-null ID field in idFields order. Missing or null
        /// fields add nothing.
        /// </summary>
        public static String getEntryIDString(Dictionary<EnumMTFKeys, object> entry, EnumMTFKeys[] idFields)
        {
            StringBuilder id = new StringBuilder();

            for (int i = 0; i < idFields.Length; i++)
            {
                Object val = null;
                if (entry.TryGetValue(idFields[i], out val) && val != null)
                {
                    id.Append(val);
                }
            }
            String idKey = id.ToString();
            return idKey;
        }

        /// <summary>
        /// Returns one keep flag per header column. Columns whose text does not parse
        /// case-insensitively as an EnumMTFKeys are never kept. With no column map, every
        /// recognised column is kept under its own name. With a map, only mapped keys are kept and
        /// the header text is replaced by the mapped name. When an ID-picker column was found, the
        /// protein, gene, file name, scan time and iRT columns are also dropped.
        /// </summary>
        private bool[] prepareHeaderForExport(Dictionary<EnumMTFKeys, string> exportColumnNames, string[] header, bool hasFASTAS, out int idPickerIdColumn)
        {
            bool[] conservedHeader = new bool[header.Length];

            idPickerIdColumn = -1;
            // Searched only when FASTA files exist. The first matching column wins.
            for (int i = 0; i < header.Length && hasFASTAS != false; i++)
            {
                EnumMTFKeys val;
                if (Enum.TryParse<EnumMTFKeys>(header[i], true, out val) && val == EnumMTFKeys.ANNOT_FASTA_IDPICKER_ID)
                {
                    idPickerIdColumn = i;
                    break;
                }
            }

            HashSet<EnumMTFKeys> jumpKeys = new HashSet<EnumMTFKeys>(new EnumMTFKeys[] {
                    EnumMTFKeys.TR_PROTEIN_DESCRIPTION, 
                    EnumMTFKeys.TR_PROTEIN_NAME, 
                    EnumMTFKeys.TR_PROTEIN_ACCESSIONNUMBER, 
                    EnumMTFKeys.TR_GENE_NAME,
                    EnumMTFKeys.FILENAME,
                    EnumMTFKeys.SCANTIME,
                    EnumMTFKeys.TR_IRT
            });

            for (int i = 0; i < header.Length; i++)
            { 
                EnumMTFKeys val;
                if (Enum.TryParse<EnumMTFKeys>(header[i], true, out val))
                {
                    // Example: header [TR_PROTEIN_NAME, foo, TR_CHARGE] with map {TR_PROTEIN_NAME:
                    // Protein, TR_CHARGE: Charge} and no ID column gives flags [true, false, true]
                    // and header [Protein, foo, Charge].
                    conservedHeader[i] = exportColumnNames == null || exportColumnNames.ContainsKey(val);

                    if (idPickerIdColumn >= 0 && exportColumnNames != null)
                    {
                        conservedHeader[i] = conservedHeader[i] && !jumpKeys.Contains(val);
                    }

                    if (conservedHeader[i] && exportColumnNames != null)
                    {
                        // Safe to index: conservedHeader[i] can only be true here if the map
                        // contains val.
                        header[i] = exportColumnNames[val];
                    }
                }
            }

            return conservedHeader;
        }

        /// <summary>
        /// Looks up the combined FASTA meta for one ID and caches it in rep. A null result is
        /// stored as an empty ParsedHeader, so a miss is also cached and later rows get empty meta
        /// cells instead of a new lookup.
        /// </summary>
        private ParsedHeader getParsedHeader(string idPickerID, ManagedFASTAFile[] fastas, Dictionary<String, ParsedHeader> rep)
        {
            ParsedHeader p = null;

            if (!rep.TryGetValue(idPickerID, out p))
            {
                p = ManagedFASTAFile.gatherAllCombinedMeta(idPickerID, fastas, true, true);
                if (p == null)
                {
                  
                    p = new ParsedHeader();
                }
                rep[idPickerID] = p;
            }
            return p;
        }


        /// <summary>
        /// Appends one tab and cell per meta keyword in the set's order, matching the header built
        /// by addFastaMetaHeader from the same set. A keyword missing from meta gets an empty cell.
        /// With null meta the line is returned unchanged.
        /// </summary>
        public string addFastaMetaData(string line, HashSet<string> metaColumns, ParsedHeader meta)
        {
            if (meta != null)
            {
                // add FASTA-Meta information 
                foreach (string key in metaColumns)
                {
                    string val = "";
                    if (!meta.TryGetValue(key, out val))
                        val = "";

                    line = line + "\t" + val.ToCSVCell('\t');
                }
            }

            return line;
        }

        /// <summary>
        /// Each keyword that translates to an EnumMTFKeys and appears in exportColumnNames is
        /// written under the mapped name; any other keyword is written as it stands.
        /// </summary>
        public string addFastaMetaHeader(string header, HashSet<string> metaColumns, Dictionary<EnumMTFKeys, string> exportColumnNames)
        {
            foreach (string key in metaColumns)
            {
                EnumMTFKeys? val = KeywordMightyEnumMap.TranslateToMightyEnum(key);
                string headerKey = key;
                if (val.HasValue)
                {
                    string optionalHeaderKey = "";
                    if (exportColumnNames != null && exportColumnNames.TryGetValue(val.Value, out optionalHeaderKey))
                    {
                        headerKey = optionalHeaderKey;
                    }
                }

                header = header + "\t" + headerKey;
            }

            return header;
        }

        /// <summary>
        /// Union of every supported keyword across all files, so each keyword appears once even
        /// when several files offer it.
        /// </summary>
        private static HashSet<string> getFASTAMetaColumns(ManagedFASTAFile[] fastas)
        {
            HashSet<string> fastaMetaColumns = new HashSet<string>();
            if (fastas != null)
            {
                for (int i = 0; i < fastas.Length; i++)
                {
                    fastaMetaColumns.UnionWith(fastas[i].getAllSupportedMetaKeywords());
                }
            }
            return fastaMetaColumns;
        }

        private void OnRowsExported(int count, int total)
        {
            if (RowsExported != null)
            {
                RowsExported(this, new RowExportArguments(count, total));
            }
        }

        private void OnExportFinished()
        {
            if (FinishedExport != null)
            {
                // Raised with null event arguments; listeners must not read them.
                FinishedExport(this, null);
            }
        }

        /// <summary>
        /// Joins the kept cells with tabs, each passed through ToCSVCell. keep must be at least as
        /// long as cells. Example: [a, b, c] with [true, false, true] gives "a\tc", after ToCSVCell
        /// has processed each cell.
        /// </summary>
        private static string filterCells(string[] cells, bool[] keep)
        {
            string seperator = "";
            StringBuilder filteredLine = new StringBuilder();

            for (int i = 0; i < cells.Length; i++)
            {
                if (keep[i])
                {
                    filteredLine.Append(seperator);
                    filteredLine.Append(cells[i].ToCSVCell('\t'));
                    seperator = "\t";
                }
            }
            return filteredLine.ToString();
        }

        public System.Drawing.Image getIcon()
        {
            if (this.versionFile != null)
            {
               return this.versionFile.getIconImage();
            }
            return null;
        }


        public bool save()
        {
            // Returns false without saving when no path is known, for example after build with no
            // destination.
            return filePath == null ? false : this.saveAs(filePath);
        }

        public bool commitMetaChanges() 
        {
            // Only checks for a path; with a null versionFile this call throws.
            return this.filePath == null ? false : this.versionFile.commitMetaChanges();
        }
     

        /// <summary>
        /// filePath is replaced before the save is tried, so after a failed save the manager still
        /// points at dest. Exceptions are printed and reported as false.
        /// </summary>
        public bool saveAs(string dest)
        {
            this.filePath = dest;
            try
            {
                this.versionFile.saveAs(this.filePath);
                return true;
            }
            catch(Exception e)
            {
                Console.WriteLine(e);
                Console.WriteLine(e.StackTrace);
                return false;
            }
        }

        public bool isPRM()
        {
            // Exact, case-sensitive match with PRM.
            if (this.getMetaData().ContainsKey(METHODTYPE) && getMetaData()[METHODTYPE].Equals("PRM"))
            {
                return true;
            }
            return false;
        }

        public bool hasQCInformation()
        {
            string qc_gui_code = null;
            string qc_peptide_code = null;
            // True only when both the QC XML code and the QC peptides are present and non-empty.
            return getMetaData().TryGetValue(QC_GUIXML_CODE, out qc_gui_code) &&
                !String.IsNullOrEmpty(qc_gui_code) && getMetaData().TryGetValue(QCPEPTIDES, out qc_peptide_code) && !String.IsNullOrEmpty(qc_peptide_code);
        }

        public void Flush()
        {
            // Throws when no versionable file is loaded.
            this.versionFile.Flush();
        }

        public string getQcPeptideCode()
        {
            if (this.getMetaData().ContainsKey(QCPEPTIDES))
            {
                return this.getMetaData()[QCPEPTIDES];
            }
            return null;
        }

        /// <summary>
        /// With a parseable EXPORTVERSION, export is allowed when currentVersion is at least that
        /// version, compared by enum value. When the key is missing or unparseable the threshold is
        /// v5, so with no EXPORTVERSION a current version of v5 is allowed.
        /// </summary>
        public bool allowExport(SoftwareVersionType currentVersion)
        {
            try
            {
                if (this.getMetaData().ContainsKey(EXPORTVERSION))
                {
                    SoftwareVersionType exportVersion = (SoftwareVersionType)
                         Enum.Parse(typeof(SoftwareVersionType), getMetaData()[EXPORTVERSION]);
                    return currentVersion >= exportVersion;
                }
            }
            catch
            {
            }

            return currentVersion >= SoftwareVersionType.v5;
        }

        /// <summary>
        /// A missing or unparseable EXPORTVERSION is reported as v5, the same fallback allowExport
        /// uses.
        /// </summary>
        public SoftwareVersionType getExportVersion()
        {
            try
            {
                if (this.getMetaData().ContainsKey(EXPORTVERSION))
                {
                    return (SoftwareVersionType)
                         Enum.Parse(typeof(SoftwareVersionType), getMetaData()[EXPORTVERSION]);
                }
            }
            catch
            {
            }
            return SoftwareVersionType.v5;
        }

        public string getQCBuilderXMLCode()
        {
            if (this.getMetaData().ContainsKey(QC_GUIXML_CODE))
            {
                return this.getMetaData()[QC_GUIXML_CODE];
            }
            return null;
        }

        public string getReportSerializationString()
        {
            if (this.getMetaData().ContainsKey(REPORTS))
            {
                return this.getMetaData()[REPORTS];
            }
            return null;
        }


        public bool containsVersion(string version)
        {
            return versionFile.containsVersion(version);
        }


        /// <summary>
        /// After a successful check, defaultVersion is re-read because the deleted version may have
        /// been the current one.
        /// </summary>
        public bool deleteVersion(string version) 
        {
            if (versionFile.containsVersion(version))
            {
                bool isDeleted = versionFile.deleteVersion(version);
                defaultVersion = versionFile.getVersion();
                return isDeleted;
            }
            else
            {
                return false;
            }
        }

        public string FilePath
        {
            get { return this.filePath; }
        }

        /// <summary>
        /// Builds a kit in memory from transitions through buildDataFromDictionary, attaches the
        /// icon and records the starting version. It writes to disk only when destination is given.
        /// Without it, filePath stays null: save returns false and getUniqueID, and so
        /// getKitReader, throw until saveAs is called.
        /// </summary>
        public static KitFileManager build(List<Dictionary<EnumMTFKeys, Object>> transitions, 
            Dictionary<string, string> meta, 
            string destination = null, 
            System.Drawing.Image iconImage = null,
            string[] idColumns = null,
            string[] fastaFilePaths = null)
        {
            KitFileManager manager = new KitFileManager();
            manager.filePath = destination;
            manager.synonymeHandler = TELVOTROKitFileColumnInfo.getInstance();

            List<string> dataList = manager.buildDataFromDictionary(transitions);
            manager.versionFile = new VersionableKitFile(dataList, meta, idColumns);
            
            // add icon
            manager.setIcon(iconImage);
            manager.defaultVersion = manager.versionFile.getVersion();

            // save file location
            if (destination != null)
            {
                manager.versionFile.saveAs(destination);
            }

            return manager;
        }

        /// <summary>
        /// Writes a two-line file: the QC peptides, then the QC XML code, each with CR and LF
        /// removed so each fits on one line. importQCDefinition reads this layout back. Nothing is
        /// written when hasQCInformation is false.
        /// </summary>
        public void exportQCDefinition(string dest)
        {
            if (hasQCInformation())
            {
                string peptides = this.getQcPeptideCode();
                peptides = peptides.Replace("\r", "");
                peptides = peptides.Replace("\n", "");

               StreamWriter writer = new StreamWriter(dest);
               
                writer.WriteLine(peptides);

                string qc_builder_XMLCode = getQCBuilderXMLCode();
                qc_builder_XMLCode = qc_builder_XMLCode.Replace("\r", "");
                qc_builder_XMLCode = qc_builder_XMLCode.Replace("\n", "");

                writer.WriteLine(qc_builder_XMLCode);
                writer.Close();
            }
        }

        /// <summary>
        /// Item1 is the peptides and Item2 the XML code, matching importQCDefinition. Storing them
        /// goes through update, so a new version is created.
        /// </summary>
        public void setQCDefinition(Tuple<string, string> qcDef)
        { 
            Dictionary<string, string> metaData = this.getMetaData();

            metaData[KitFileManager.QCPEPTIDES] = qcDef.Item1;
            metaData[KitFileManager.QC_GUIXML_CODE] = qcDef.Item2;

            this.update(null, metaData);       
        }

        /// <summary>
        /// Treats the first line as the peptides and joins all remaining lines without line breaks
        /// into the XML code, the layout exportQCDefinition writes.
        /// </summary>
        public static Tuple<string, string> importQCDefinition(string source)
        {
            StreamReader reader = new StreamReader(source);

            string peptides = reader.ReadLine();

            StringBuilder builder = new StringBuilder();
            string line = "";
            while ((line = reader.ReadLine()) != null)
            {
                builder.Append(line);
            }

            string builderCode = builder.ToString();

            reader.Close();

            return new Tuple<string, string>(peptides, builderCode);
        }

        /// <summary>
        /// Starts from an empty line list and empty meta, so the returned writer begins a new kit
        /// at destination.
        /// </summary>
        public static VersionableKitFileWriter getKitFileWriter(string destination, string[] idColumns = null) 
        {
           
            List<String> dataList = new List<string>();
            Dictionary<String, String> dic = new Dictionary<string, string>();

            VersionableKitFile file = new VersionableKitFile(dataList, dic);

            return file.getKitFileWriter(destination, idColumns);     
        }

        public string getComment()
        {
            // Reads versionFile's meta directly rather than the copy from getMetaData; the same
            // holds for the getters below.
            if (versionFile != null && versionFile.getMetaData().ContainsKey(COMMENT))
            {
                return versionFile.getMetaData()[COMMENT];
            }
            else
            {
                return "";
            }
        }

        public string getKitName()
        {
            if (this.versionFile != null && versionFile.getMetaData().ContainsKey(NAME))
            {
                return versionFile.getMetaData()[NAME];
            }
            else
            {
                // Falls back to the file name; with a null filePath the FileInfo constructor
                // throws.
                return new System.IO.FileInfo(this.filePath).Name;
            }
        }

        public int getLockPeptideCount()
        {
            if (this.versionFile != null && versionFile.getMetaData().ContainsKey(LOCKPEPTIDECOUNT))
            {
                // Int32.Parse throws when the stored value is not an integer.
                return Int32.Parse(versionFile.getMetaData()[LOCKPEPTIDECOUNT]);
            }
            return 0;
        }

        public bool isIRTKit()
        {
            // Compares TYPE with the text of AssayTypes.SRM, exactly and case-sensitively.
            return versionFile != null && versionFile.getMetaData().ContainsKey(TYPE) &&
                versionFile.getMetaData()[TYPE].Equals(AssayTypes.SRM + "");
        }

        public bool isHRMKit()
        {
            return versionFile != null && versionFile.getMetaData().ContainsKey(TYPE) &&
                versionFile.getMetaData()[TYPE].Equals(AssayTypes.HRM + "");
        }

        public bool isSpectronautLibrary()
        {
            return versionFile != null && versionFile.getMetaData().ContainsKey(TYPE) &&
                versionFile.getMetaData()[TYPE].Equals(AssayTypes.Kit + "");
        }

        public bool isRefinementKit() 
        {
            bool flag = false;
            // Boolean.TryParse accepts true or false in any letter case; any other text counts as
            // false.
            if (versionFile != null && versionFile.getMetaData().ContainsKey(ISREFINEMENTKIT) &&
                 Boolean.TryParse(versionFile.getMetaData()[ISREFINEMENTKIT], out flag))
            {
                return flag;
            }
            return false;
        }

        public string getRefinementBaseFilePath() 
        {
            if (versionFile != null && versionFile.getMetaData().ContainsKey(REFINEMENTBASEFILE))
            {
                return versionFile.getMetaData()[REFINEMENTBASEFILE];
            }
            return null;
        }

        public string getRefinementBasePanelUniqueID() 
        {
            if (versionFile != null && versionFile.getMetaData().ContainsKey(REFINEMENTBASEPANEL_UNIQUEID))
            {
                return versionFile.getMetaData()[REFINEMENTBASEPANEL_UNIQUEID];
            }
            // Returned when nothing is stored, instead of null.
            return "none|none";
        }

        /// <summary>
        /// Requires both a recorded FACTORYVERSION and that the named version still exists in the
        /// file.
        /// </summary>
        public bool hasDefinedFactoryVersion()
        {
            if (versionFile != null && versionFile.getMetaData().ContainsKey(FACTORYVERSION))
            {
                string currentFactoryVersion = versionFile.getMetaData()[FACTORYVERSION];
                return this.containsVersion(currentFactoryVersion);
            }
            return false;
        }

        /// <summary>
        /// Also true when no factory version is recorded at all.
        /// </summary>
        public bool latestVersionIsNotFactoryVersion()
        {
            if (versionFile != null && versionFile.getMetaData().ContainsKey(FACTORYVERSION))
            {
                string currentFactoryVersion = versionFile.getMetaData()[FACTORYVERSION];
                return !this.getLatestKitVersion().Equals(currentFactoryVersion);
            }

            return true;
        }


        public string getFactoryVersionId()
        {
            if (versionFile != null && versionFile.getMetaData().ContainsKey(FACTORYVERSION))
            {
                return versionFile.getMetaData()[FACTORYVERSION];
            }
            return null;
        }

        /// <summary>
        /// Returns false if the defined version could not be loaded back as factory version!
        /// </summary>
        public bool returnToFactoryVersion() 
        {
            if (this.hasDefinedFactoryVersion())
            {
                string factoryVersionID = this.getFactoryVersionId();

                string[] versionList = this.getKitVersions();

                for (int i = versionList.Length - 1; i > 0; i--)
                {
                    if (!versionList[i].Equals(factoryVersionID))
                    {
                        this.deleteVersion(versionList[i]);
                    }
                    else
                    {
                        return true;
                    }
                }

                return versionList[0].Equals(factoryVersionID);
            }

            return false;
        }

        public AssayTypes getKitType()
        {
            AssayTypes type = AssayTypes.UNSPECIFIED;
            // Enum.TryParse here is case-sensitive; any unparseable TYPE gives UNSPECIFIED.
            if (versionFile != null && versionFile.getMetaData().ContainsKey(TYPE) &&
                Enum.TryParse<AssayTypes>(versionFile.getMetaData()[TYPE], out type))
            {
                return type;
            }
            return AssayTypes.UNSPECIFIED;
        }

        /// <summary>
        /// Copies every line and the meta of one version into a new file at dest that holds only
        /// that version. An unknown version writes nothing and reports no error.
        /// </summary>
        public void SaveVersionAs(string version, string dest)
        {
            if (versionFile.containsVersion(version))
            {
                VersionableKitFile file = versionFile.getVersion(version);
                IReader reader = file.getDataReader();
                string line = "";
                List<string> listData = new List<string>();

                while ((line = reader.ReadLine()) != null)
                {
                    listData.Add(line);
                }
                reader.Close();

                Dictionary<string, string> dic = file.getMetaData();

                VersionableKitFile newFile = new VersionableKitFile(listData, dic);
                newFile.saveAs(dest);
            }
        }



        public bool isDeprecated()
        {
            // Exact, case-sensitive match with DEPRECATED; isReadonly likewise needs exactly TRUE,
            // unlike the case-insensitive parse in isRefinementKit.
            return versionFile != null && versionFile.getMetaData().ContainsKey(STATUS) &&
                versionFile.getMetaData()[STATUS].Equals("DEPRECATED");
        }

        public bool isReadonly()
        {
            return versionFile != null && versionFile.getMetaData().ContainsKey(READONLY) &&
                versionFile.getMetaData()[READONLY].Equals("TRUE");
        }

        public string[] getKitVersions() 
        {
            if (versionFile != null)
            {
                return this.versionFile.getAllVersionNames();
            }
            return null;          
        }

        /// <exception cref="IndexOutOfRangeException">will be thrown if file was never saved first!</exception>
        public string getLatestKitVersion() 
        {
            if (versionFile != null)
            {
                // Assumes Count equals the number of version names and that the last name is the
                // newest.
                return this.versionFile.getAllVersionNames()[this.versionFile.Count - 1];
            }
            return null;
        }

        public string getDefaultVersion()
        {
            if (versionFile != null)
            {
                // Returns the stored defaultVersion, which loadVersion managers never set, so on
                // them this returns null.
                return this.defaultVersion;
            }
            return null;
        }
        
        public string getSelectedVersion()
        {
           if (versionFile != null)
           {
               return versionFile.getVersion();
           }
           return null;
        }

        /// <summary>
        /// The ID is the file name, a pipe and the selected version, for example a file panel.kit
        /// gives "panel.kit|" followed by the version name. It throws when the path is unset or the
        /// file is absent.
        /// </summary>
        public string getUniqueID()
        {
            if (filePath != null && File.Exists(filePath))
            {
                FileInfo fi = new FileInfo(filePath);
                String id = fi.Name + "|" + this.getSelectedVersion(); 
                return id;
            }
            throw new Exception("File must be saved before a unique id can be requested");
        }


        /// <summary>
        /// Loads a version and returns KitFileManager constructed to contain the requested version!
        /// </summary>
        public KitFileManager loadVersion(string version) 
        {
            if (this.versionFile != null)
            {
                VersionableKitFile file = versionFile.getVersion(version);

                if (file != null)
                {
                    KitFileManager m = new KitFileManager();
                    m.versionFile = file;
                    m.filePath = this.filePath;
                    return m;
                }
            }
            return null;
        }
    }
}
