/*
 * Loads Proteome Discoverer result databases, read through SQLite, into the experiment's run and
 * precursor model. getEmptyRuns makes one LcRun for each raw file listed in each database and
 * stores that database's path and file id on the run. loadRunData later uses that path to find the
 * matching SqliteDao and uses the file id to filter rows. It reads the rank-one peptide rows,
 * groups consecutive rows that share a peptide id into one match, and merges each match into a
 * precursor keyed by modified sequence and charge. Protein groups come either from the
 * experiment's annotation map or from the database through fetchProteins. getFileInfoTableName
 * picks which file table name the database actually contains.
 */
using FragmentationLibTransferObjects;
using Genesis.TransferObjects;
using GenesisEnvironmentUtil;
using MessageLoggerNS;
using ProteomeDiscovererResultsParser;
using ProteomeDiscovererResultsParser.SqlLiteDAO;
using ProteomicsTools.Data;
using ProteomicsTools.Molecule;
using ProteomicsTools.Parser;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;

namespace DataLayer.ProteomeDiscovererDAO
{
    /// <summary>
    /// DAO for Proteome Discoverer databases, built on the shared ProteomeDiscovererDAO base, which
    /// supplies the per-path DAOs, modification dictionaries, the abort flag and the progress
    /// events used here.
    /// </summary>
    public class MSFFileStrategyDAO : ProteomeDiscovererDAO
    {
        /// <summary>
        /// {0} is filled with the file table name found by getFileInfoTableName; columns are read
        /// by index in getEmptyRuns, so their order must stay as written.
        /// </summary>
        string runQuery = "SELECT FileID, FileName, PhysicalFileName From {0}";
        /// <summary>
        /// {0} is the file table name, {1} the confidence threshold (kept only when strictly
        /// greater) and {2} the run's file id; only rank-one search results are returned. Because
        /// of the left joins, a peptide yields one row per combination of amino-acid and terminal
        /// modification, which is why loadRunData groups rows by PeptideID. Columns are read by
        /// index 0 to 12: index 3 is the spectrum header's scan numbers and index 4 is the mass
        /// peak's.
        /// </summary>
        string peptideQuery = "SELECT A.[PeptideID], A.[Sequence], A.[MissedCleavages], B.[ScanNumbers] , C.[ScanNumbers], C.[PercentIsolationInterference],C.[Intensity], E.[AminoAcidModificationID], E.[Position], F.[TerminalModificationID],B.[RetentionTime], B.[Charge], A.[ConfidenceLevel] "
                    + "FROM PEPTIDES A Left Join SPECTRUMHEADERS B On A.spectrumId= B.spectrumId Left Join PeptidesAminoAcidModifications E On A.[PeptideID] = E.[PeptideID]"
                    + " Left Join MassPeaks C On C.[MassPeakID] = B.[MassPeakID] Left Join {0} D On D.[FileID]=C.[FileID]"
                    + " Left Join PeptidesTerminalModifications F On F.[PeptideId] = A.[PeptideID] WHERE  searchenginerank =1 and A.confidencelevel > {1} and D.FileId= {2}";

        /// <summary>
        /// Lists every table name in the database, which getFileInfoTableName compares against the
        /// known file table names.
        /// </summary>
        string versionCheckQuery = "SELECT name FROM sqlite_master WHERE type = 'table'";

        /// <summary>
        /// Passes the database paths to the base class and installs the modification reader for
        /// this format.
        /// </summary>
        public MSFFileStrategyDAO(List<string> dbPaths)
            : base(dbPaths)
        {
            modificationReader = new MSFFileModificationReader();
        }

        /// <summary>
        /// Returns the first name in fileInfoTableNameList that exists as a table, so the list's
        /// order sets the priority when several are present. Returns null if none match, and
        /// string.Format then inserts empty text for it in the queries.
        /// </summary>
        private string getFileInfoTableName(SqliteDao dao)
        {
            SQLiteDataReader reader = dao.getReader(versionCheckQuery);

            HashSet<string> tableNameSet = new HashSet<string>();
            // The reader is disposed once every table name has been copied into the set.
            using (reader)
            {
                while (reader.Read())
                {
                    tableNameSet.Add(reader.GetString(0));
                }
            }

            foreach (string tableName in fileInfoTableNameList)
            {
                if (tableNameSet.Contains(tableName))
                {
                    return tableName;
                }
            }

            return null;
        }

        /// <summary>
        /// For each run, reads its peptide rows and attaches every match to a precursor and channel
        /// of that run. Progress is raised before each run, so three runs report 1/3, 2/3, 3/3.
        /// Runs marked Abort, or whose ExpFilePath has no DAO, are counted but skipped. Any
        /// exception ends the whole load and is written to the console; runs completed before that
        /// keep their data.
        /// </summary>
        public override void loadRunData(Experiment exp, bool loadAdditionalQcData)
        {
            try
            {
                int progress = 0;
                int total = exp.Count();
                foreach (LcRun run in exp)
                {
                    OnRunDataLoadingProgressChanged(++progress, total);
                    SqliteDao dao = null;
                    if (!run.Abort && daoDictionary.TryGetValue(run.ExpFilePath, out dao))
                    {
                        // Modifications for this database and run are loaded before the rows are
                        // read; the row loop resolves modification ids through modDictionary.
                        loadModifications(dao, run);
                        // Rows are restricted to this run's file and to the experiment's
                        // confidence threshold.
                        string query = string.Format(peptideQuery, getFileInfoTableName(dao), exp.ConfidenceLevelThreshold.ToString(), run.FileId.ToString());
                        using (SQLiteDataReader reader = dao.getReader(query))
                        {
                            // -1 marks that no match has started yet. It is the sentinel that
                            // tells the first row apart from a change of peptide.
                            int currPsmId = -1;
                            // Placeholder only; the first row replaces both the psm and the
                            // precursor before anything is stored.
                            MS2Spectra psm = new MS2Spectra() { QValue = 0 };
                            Precursor precursor = new Precursor();
                            // Both maps key lists of modifications by 1-based position.
                            // precursorMods holds modifications whose title is in
                            // noLabelModDictionary, and precursorChannelMods holds all others.
                            // Both are handed to GenerateCanonicalMoleculeID and cleared after
                            // each match.
                            Dictionary<int, List<ModificationObject>> precursorMods = new Dictionary<int, List<ModificationObject>>();
                            Dictionary<int, List<ModificationObject>> precursorChannelMods = new Dictionary<int, List<ModificationObject>>();
                            // Distinct modifications of the current match, keyed by title. They
                            // are added to the channel and the experiment when the match is
                            // stored.
                            Dictionary<string, ModificationObject> modsSet = new Dictionary<string, ModificationObject>();

                            // The abort flag is checked on every row, so loading can stop in the
                            // middle of a run.
                            while (reader.HasRows && reader.Read() && !aborted)
                            {
                                int pepId = reader.GetInt32(0);
                                string sequence = reader.GetString(1);
                                // The count is read as a 16-bit integer and narrowed to a byte; in
                                // the default unchecked context, values above 255 wrap around.
                                byte missedCleavages = (byte)reader.GetInt16(2);

                                // TryParse leaves 0 when the scan text is not a single integer.
                                int ms1ScanNr, ms2ScanNr;
                                int.TryParse(reader.GetString(4), out ms1ScanNr);
                                int.TryParse(reader.GetString(3), out ms2ScanNr);
                                float iso;
                                if (!reader.IsDBNull(5))
                                {
                                    iso = reader.GetFloat(5);
                                }

                                float int_ms1Intensity = reader.GetFloat(6);
                                // The modification columns come from left joins and are null when
                                // the peptide has no such modification, hence the nullable values.
                                int? aaModId = null;
                                if (!reader.IsDBNull(7))
                                {
                                    aaModId = reader.GetInt32(7);
                                }
                                int? aaPosition = null;
                                if (!reader.IsDBNull(8))
                                {
                                    aaPosition = reader.GetInt32(8);
                                }
                                int? termMOdId = null;
                                if (!reader.IsDBNull(9))
                                {
                                    termMOdId = reader.GetInt32(9);
                                }
                                float retentionTime = reader.GetFloat(10);
                                byte charge = reader.GetByte(11);
                                byte confidenceLevel = reader.GetByte(12);

                                // Maps modification id to 1-based position for this row only. An
                                // amino-acid position of 0 becomes 1, and a terminal
                                // modification's position comes from getTermPosition with the
                                // sequence length. Ids missing from modDictionary are ignored.
                                Dictionary<int, int> pepMods = new Dictionary<int, int>();
                                if (aaModId.HasValue && modDictionary.ContainsKey(aaModId.Value))
                                {
                                    pepMods.Add(aaModId.Value, aaPosition.Value + 1);
                                } if (termMOdId.HasValue && modDictionary.TryGetValue(termMOdId.Value, out ModificationObject nTerm))
                                {
                                    pepMods.Add(termMOdId.Value, nTerm.getTermPosition(sequence.Length));
                                }

                                // A new peptide id ends the previous match. That match is stored
                                // first, then a new psm and precursor are started from this row's
                                // values.
                                if (pepId != currPsmId)
                                {
                                    // On the very first row there is no previous match to flush;
                                    // currPsmId stays -1 until then. The last match read is
                                    // flushed after the loop ends.
                                    if (currPsmId != -1)
                                    {
                                        // Filled by GenerateCanonicalMoleculeID through ref
                                        // parameters.
                                        string searchEngineSequence = string.Empty,
                                            leadingNSPPId = string.Empty,
                                            cmId = string.Empty,
                                            moleculeId = string.Empty,
                                            primaryMoleculeId = string.Empty,
                                            primaryCmId = string.Empty;
                                        // At this point the maps still hold only the previous
                                        // match's modifications, because this row's modifications
                                        // are added after the flush, in the loop further down.
                                        // Clearing both maps here keeps them from leaking into the
                                        // new match.
                                        GenerateCanonicalMoleculeID.generate(precursor.StrippedSequenceWithTerminals, precursorMods, precursorChannelMods, ref searchEngineSequence, ref leadingNSPPId, ref cmId, ref moleculeId, ref primaryMoleculeId, ref primaryCmId);
                                        precursorMods.Clear();
                                        precursorChannelMods.Clear();

                                        // The key joins the generated sequence and the charge; for
                                        // example, a generated sequence ABC at charge 2 gives
                                        // ABC.2. Matches from different peptide ids that share
                                        // this key end up in the same precursor.
                                        string primaryKey = searchEngineSequence + "." + precursor.Charge;
                                        Precursor searchPrecursor = run.findPrecursor(primaryKey);
                                        FragmentGroup channelFragGroup = null;
                                        // When the precursor already exists, the match is only
                                        // attached to the channel with the same molecule id, which
                                        // is created if missing; the modifications collected in
                                        // modsSet are added only to a newly created channel, and
                                        // the set is emptied for the next peptide.
                                        if (searchPrecursor != null)
                                        {
                                            channelFragGroup = searchPrecursor.findChannelFromCMID(moleculeId);
                                            if (channelFragGroup == null)
                                            {
                                                channelFragGroup = new FragmentGroup(searchPrecursor.PrecursorMeta.getChannelMetaFromCMID(moleculeId, true));
                                                searchPrecursor.addChannel(channelFragGroup);
                                                foreach (ModificationObject mod in modsSet.Values)
                                                {
                                                    channelFragGroup.addModification(mod);
                                                    exp.addModification(mod);
                                                }
                                            }
                                            channelFragGroup.addPSM(psm);
                                            modsSet.Clear();
                                        }
                                        else
                                        {
                                            // For an unseen key, the precursor meta is taken from
                                            // the experiment by sequence, charge and key. The new
                                            // precursor then gets a channel holding this match and
                                            // copies of the temporary precursor's sequence,
                                            // cleavage and protein data.
                                            PrecursorMetaContainer pmc = exp.getPrecursorMeta(searchEngineSequence, precursor.Charge, primaryKey);
                                            searchPrecursor = new Precursor(pmc);
                                            channelFragGroup = new FragmentGroup(searchPrecursor.PrecursorMeta.getChannelMetaFromCMID(moleculeId, true));
                                            // Interning lets the many matches that repeat the same
                                            // ids share one string instance.
                                            channelFragGroup.Meta.CanonicalMoleculeID = string.Intern(moleculeId);
                                            channelFragGroup.Meta.MoleculeId = string.Intern(primaryMoleculeId);
                                            channelFragGroup.Meta.IntMID = cmId;
                                            channelFragGroup.addPSM(psm);
                                            searchPrecursor.PrecursorMeta.PrimaryIsotopeCanonicalMoleculeID = string.Intern(searchEngineSequence);
                                            searchPrecursor.PrecursorMeta.PrimaryMoleculeId = string.Intern(primaryCmId);
                                            searchPrecursor.PrecursorMeta.MissedCleavages = precursor.MissedCleavages;
                                            searchPrecursor.PrecursorMeta.SEAnnotatedLeadingProteinIds = precursor.SEAnnotatedLeadingProteinIds;
                                            searchPrecursor.PrecursorMeta.StrippedSequence = precursor.StrippedSequence;
                                            searchPrecursor.PrecursorMeta.SearchEngineModifiedSequence = searchEngineSequence;
                                            searchPrecursor.PrecursorMeta.IntPMID = leadingNSPPId;

                                            // Protein groups are copied only when the new
                                            // precursor has none yet under UNIQUE_GN_ID.
                                            if (searchPrecursor.getProteinGroupList(ProteinGroupType.UNIQUE_GN_ID).Count == 0)
                                            {
                                                searchPrecursor.addProteinGroups(precursor.getProteinGroupList(ProteinGroupType.UNIQUE_GN_ID), ProteinGroupType.UNIQUE_GN_ID);
                                            }

                                            searchPrecursor.addChannel(channelFragGroup);
                                            // A precursor whose proteins could not be resolved is
                                            // still added to the run, but carries the Invalid
                                            // flag.
                                            searchPrecursor.Invalid = precursor.Invalid;

                                            run.addPrecursor(searchPrecursor);

                                            foreach (ModificationObject mod in modsSet.Values)
                                            {
                                                channelFragGroup.addModification(mod);
                                                exp.addModification(mod);
                                            }
                                            modsSet.Clear();
                                        }
                                    }
                                    else
                                    {
                                        // Reached only on the very first row; nothing is flushed
                                        // and the new match simply starts.
                                        currPsmId = pepId;
                                    }
                                    // The psm takes this row's scan, MS1 intensity, retention time
                                    // and confidence. Later rows of the same peptide only add
                                    // modifications to it.
                                    psm = new MS2Spectra() { Significant = true, Ms2ScanNumber = ms2ScanNr, Ms1Quantity = int_ms1Intensity, MS1ApexRT = retentionTime, ConfidenceLevel = confidenceLevel, QValue = 0 };
                                    precursor = new Precursor();
                                    precursor.PrecursorMeta.StrippedSequence = sequence;
                                    precursor.PrecursorMeta.Charge = charge;
                                    precursor.PrecursorMeta.MissedCleavages = missedCleavages;
                                    string proteinIdString = string.Empty;
                                    List<ProteinGroup> proteinGroups = new List<ProteinGroup>();
                                    {
                                        // protein groups annotated for this result file
                                        if (exp.PeptideAnnoation.TryGetValue(run.ExpFilePath, out PeptideProteinAnnotationMap map))
                                        {
                                            if (!map.getMap().TryGetValue(precursor.StrippedSequence, out proteinGroups))
                                            {
                                                // something wrong with custom protein db value
                                                precursor.Invalid = true;
                                            }
                                        }
                                        else // else search proteins in msf db
                                        {
                                            // Without a map, proteins are read from the database
                                            // for this peptide id. The leading protein ids are
                                            // kept as one joined string on the meta.
                                            List<Protein> proteinList = new List<Protein>();
                                            fetchProteins(exp, dao, pepId, ref proteinList, ref proteinIdString);
                                            precursor.PrecursorMeta.SEAnnotatedLeadingProteinIds = proteinIdString;
                                            if (proteinList.Count == 0)
                                            {
                                                //something wrong
                                                precursor.Invalid = true;
                                            }
                                            // The group is built even when the list is empty, but
                                            // it is only attached when the precursor is still
                                            // valid.
                                            proteinGroups.Add(new ProteinGroup(ProteinType.UniqueGN, proteinList));
                                        }

                                        if (!precursor.Invalid)
                                        {
                                            precursor.addProteinGroups(proteinGroups, ProteinGroupType.UNIQUE_GN_ID);
                                        }
                                    }
                                    currPsmId = pepId;
                                }
                                // Runs on every row, including the first row of a new match, so
                                // each row's modifications go to the match that is current after
                                // the flush above.
                                foreach (var modification in pepMods)
                                {
                                    ModificationObject mod = modDictionary[modification.Key];
                                    // Titles listed in noLabelModDictionary go to precursorMods;
                                    // all other modifications count as channel modifications. Both
                                    // are keyed by position.
                                    if (!noLabelModDictionary.ContainsKey(mod.Title))
                                    {
                                        List<ModificationObject> modList;
                                        if (!precursorChannelMods.TryGetValue(modification.Value, out modList))
                                        {
                                            modList = new List<ModificationObject>();
                                            precursorChannelMods[modification.Value] = modList;
                                        }
                                        modList.Add(mod);
                                    }
                                    else
                                    {
                                        List<ModificationObject> modList;
                                        if (!precursorMods.TryGetValue(modification.Value, out modList))
                                        {
                                            modList = new List<ModificationObject>();
                                            precursorMods[modification.Value] = modList;
                                        }
                                        modList.Add(mod);
                                    }
                                    // Keyed by title, so a modification seen on several rows is
                                    // kept once, and the last object seen for a title wins.
                                    modsSet[mod.Title] = mod;
                                }
                            }

                            // The last match read is flushed here the same way as above, unless
                            // loading was aborted.
                            if (currPsmId != -1 && !aborted)
                            {
                                // Same storing steps as the in-loop flush, applied to the final
                                // match once the rows run out.
                                string searchEngineSequence = string.Empty,
                                    leadingNSPPId = string.Empty,
                                    cmId = string.Empty,
                                    moleculeId = string.Empty,
                                    primaryMoleculeId = string.Empty,
                                    primaryCmId = string.Empty;
                                GenerateCanonicalMoleculeID.generate(precursor.StrippedSequenceWithTerminals, precursorMods, precursorChannelMods, ref searchEngineSequence, ref leadingNSPPId, ref cmId, ref moleculeId, ref primaryMoleculeId, ref primaryCmId);
                                precursorMods.Clear();
                                precursorChannelMods.Clear();

                                string primaryKey = searchEngineSequence + "." + precursor.Charge;
                                Precursor searchPrecursor = run.findPrecursor(primaryKey);
                                FragmentGroup channelFragGroup = null;
                                if (searchPrecursor != null)
                                {
                                    channelFragGroup = searchPrecursor.findChannelFromCMID(moleculeId);
                                    if (channelFragGroup == null)
                                    {
                                        channelFragGroup = new FragmentGroup(searchPrecursor.PrecursorMeta.getChannelMetaFromCMID(moleculeId, true));
                                        searchPrecursor.addChannel(channelFragGroup);
                                        foreach (ModificationObject mod in modsSet.Values)
                                        {
                                            channelFragGroup.addModification(mod);
                                            exp.addModification(mod);
                                        }
                                    }
                                    channelFragGroup.addPSM(psm);
                                    modsSet.Clear();
                                }
                                else
                                {
                                    PrecursorMetaContainer pmc = exp.getPrecursorMeta(searchEngineSequence, precursor.Charge, primaryKey);
                                    searchPrecursor = new Precursor(pmc);
                                    channelFragGroup = new FragmentGroup(searchPrecursor.PrecursorMeta.getChannelMetaFromCMID(moleculeId, true));
                                    channelFragGroup.Meta.CanonicalMoleculeID = string.Intern(moleculeId);
                                    channelFragGroup.Meta.MoleculeId = string.Intern(primaryMoleculeId);
                                    channelFragGroup.Meta.IntMID = cmId;
                                    channelFragGroup.addPSM(psm);
                                    searchPrecursor.PrecursorMeta.PrimaryIsotopeCanonicalMoleculeID = string.Intern(searchEngineSequence);
                                    searchPrecursor.PrecursorMeta.PrimaryMoleculeId = string.Intern(primaryCmId);
                                    searchPrecursor.PrecursorMeta.MissedCleavages = precursor.MissedCleavages;
                                    searchPrecursor.PrecursorMeta.SEAnnotatedLeadingProteinIds = precursor.SEAnnotatedLeadingProteinIds;
                                    searchPrecursor.PrecursorMeta.StrippedSequence = precursor.StrippedSequence;
                                    searchPrecursor.PrecursorMeta.SearchEngineModifiedSequence = searchEngineSequence;
                                    searchPrecursor.PrecursorMeta.IntPMID = leadingNSPPId;

                                    if (searchPrecursor.getProteinGroupList(ProteinGroupType.UNIQUE_GN_ID).Count == 0)
                                    {
                                        searchPrecursor.addProteinGroups(precursor.getProteinGroupList(ProteinGroupType.UNIQUE_GN_ID), ProteinGroupType.UNIQUE_GN_ID);
                                    }

                                    searchPrecursor.addChannel(channelFragGroup);
                                    searchPrecursor.Invalid = precursor.Invalid;

                                    run.addPrecursor(searchPrecursor);

                                    foreach (ModificationObject mod in modsSet.Values)
                                    {
                                        channelFragGroup.addModification(mod);
                                        exp.addModification(mod);
                                    }
                                    modsSet.Clear();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // something wrong with db
                Console.Write(ex);
            }
            // Runs after every run has been processed, and also after a caught exception.
            parser.clear();
        }

        /// <summary>
        /// Appends each protein linked to the peptide to proteinList and extends
        /// leadingProteinIdString. The id is the first space-separated word of the description, for
        /// example P12345 from "P12345 Some name". Any error is logged as a popup, and the proteins
        /// read before the error are kept.
        /// </summary>
        private void fetchProteins(Experiment exp, SqliteDao dao, int peptideId, ref List<Protein> proteinList, ref string leadingProteinIdString)
        {
            // The peptide id is an integer, so it is concatenated directly into the query text.
            string proteinQuery =
                        "Select P.[Description], PR.[Sequence] " +
                        "From PeptidesProteins PP " +
                        "Left Join ProteinAnnotations P On P.[ProteinID] = PP.[ProteinID] " +
                        "LEFT JOIN Proteins Pr on P.[ProteinID] = PR.[ProteinID] " +
                        "Where PP.[PeptideID] =" + peptideId;
            int proteinRank = 0;
            try
            {
                using (SQLiteDataReader reader0 = dao.getReader(proteinQuery))
                {
                    // The abort flag can end the protein list early.
                    while (reader0.Read() && !aborted)
                    {
                        ++proteinRank;
                        string description = reader0.GetString(0);
                        string sequence = reader0.GetString(1);
                        string[] arr = description.Split(' ');
                        if (arr != null && arr.Length > 0)
                        {
                            // Separator characters inside an id become underscores, so the joined
                            // id string can later be split back into the original ids.
                            string proteinId = arr[0].Replace(ParserUtil.PROTEIN_GROUP_SEPARATOR, '_');
                            if (string.IsNullOrEmpty(leadingProteinIdString))
                            {
                                leadingProteinIdString = proteinId;
                            }
                            else
                            {
                                // Ids are joined in row order, so the first protein returned is
                                // the leading id.
                                leadingProteinIdString = leadingProteinIdString + ParserUtil.PROTEIN_GROUP_SEPARATOR + proteinId;
                            }

                            Protein protein;
                            // Protein objects are cached in the experiment by id, so a protein
                            // shared by many peptides or runs is created once.
                            if (!exp.SearchEngineProteinDb.TryGetValue(proteinId, out protein))
                            {
                                protein = new Protein(proteinId, description, sequence, false, Protein.EDecoyTypes.noDecoy);
                                exp.SearchEngineProteinDb[proteinId] = protein;
                            }
                            proteinList.Add(protein);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageLogger.getInstance().logLine(e.Message, ErrorLevel.ERROR, MessageType.POPUP, e, exp.getMessageChannel());
            }
        }

        /// <summary>
        /// Builds one LcRun for each file row of each database. Each run records the file id and
        /// the database path that loadRunData needs. The dictionary is keyed by a unique run name.
        /// </summary>
        public override Dictionary<string, LcRun> getEmptyRuns(bool collectRunQcData = true)
        {
            Dictionary<string, LcRun> runDictionary = new Dictionary<string, LcRun>();
            foreach (var db in daoDictionary)
            {
                // getFileInfoTableName runs outside the row try block, so a failure in it or in
                // this query is not swallowed here.
                string query = string.Format(runQuery, getFileInfoTableName(db.Value));
                using (SQLiteDataReader reader = db.Value.getReader(query))
                {
                    while (reader.Read() && !aborted)
                    {
                        // A failure while building one run skips only that file row; the loop
                        // moves on to the next row.
                        try
                        {
                            LcRun run = new LcRun();
                            int fileId = reader.GetInt32(0);
                            string displayName = reader.GetString(1);
                            string filePath = reader.GetString(2);
                            // A configured raw file path, when set, replaces the directory stored
                            // in the database for every run.
                            run.RawFileDirectoryPath = string.IsNullOrEmpty(Util.getGenesisRawFilePath()) ? Path.GetDirectoryName(filePath) : Util.getGenesisRawFilePath();
                            run.RawFileExtension = Path.GetExtension(filePath);
                            run.RawFileName = Path.GetFileNameWithoutExtension(filePath);
                            run.SearchEngineFileName = Path.GetFileNameWithoutExtension(filePath);
                            run.RawFileExists = false;
                            run.FileId = fileId;
                            run.ExpFilePath = db.Key;
                            run.SearchExperimentName = Path.GetFileNameWithoutExtension(db.Key);
                            run.SearchEngine = SearchEngine.PROTEOMEDISCOVERER;
                            // The result directory is set only when the database path points to an
                            // existing file.
                            if (File.Exists(db.Key))
                            {
                                run.SearchResultDirectoryPath = Path.GetDirectoryName(db.Key);
                            }

                            string runName = run.SearchEngineFileName;
                            // On a name clash, the counter of the run already stored under that
                            // name is raised and appended to the base name, and the check repeats
                            // until the name is free. For example, if two files are both named
                            // sample and the counter is 0, the second run is stored as sample1.
                            while (runDictionary.TryGetValue(runName, out LcRun tmp))
                            {
                                tmp.FileNameCounter++;
                                runName = tmp.SearchEngineFileName + tmp.FileNameCounter;
                            }

                            runDictionary.Add(runName, run);

                            // Subscribers are notified as each run is added, before the whole
                            // dictionary is returned.
                            OnRunAdded(run);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            return runDictionary;
        }

        /// <summary>
        /// Reports that protein annotation from outside the database is accepted. loadRunData uses
        /// such a map whenever the experiment holds one for the run's database path.
        /// </summary>
        public override bool allowExternaProteinAnnotation()
        {
            return true;
        }
    }
}
