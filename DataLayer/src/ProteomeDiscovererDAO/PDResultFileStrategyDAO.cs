/*
 * Loads peptide identifications from Proteome Discoverer SQLite result files into the experiment's
 * LC runs. getEmptyRuns first lists the .raw input files of each result database as empty LcRun
 * objects. loadRunData then works through each run: it caches a peptide-to-protein-group map for
 * the run's result file, loads modifications, and reads that run's top-ranked, above-threshold PSM
 * rows. Consecutive rows with the same PeptideId are folded into one PSM, whose modifications
 * become canonical molecule IDs that pick a new or existing precursor and channel. Column checks
 * choose queries that fit each database's schema.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using ProteomeDiscovererResultsParser;
using ProteomeDiscovererResultsParser.SqlLiteDAO;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using ProteomicsTools.TransferObjects;
using ProteomicsTools.Molecule;
using Genesis.TransferObjects;
using ProteomicsTools.Data;

namespace DataLayer.ProteomeDiscovererDAO
{
    /// <summary>
    /// An instance keeps its caches (protein groups by accession, peptide maps by result file)
    /// across loadRunData calls, so state builds up over every run it loads.
    /// </summary>
    public class PDResultFileStrategyDAO : ProteomeDiscovererDAO
    {
        /// <summary>
        /// Columns are read as 0 FileID, 1 FileName, 2 PhysicalFileName. The LIKE filter keeps
        /// names ending in .raw, and Group by FileName collapses rows with the same FileName into
        /// one, so each name yields at most one run per database.
        /// </summary>
        private String runQuery = "SELECT FileID, FileName, PhysicalFileName From WorkflowInputFiles WHERE FileName Like '%.raw' Group by FileName";
        private String checkIfApexRTPresentQuery = "PRAGMA table_info(TargetPSMS)";
        /// <summary>
        /// Same column check for TargetProteins. Finding ProteinFDRConfidence decides which protein
        /// query is used.
        /// </summary>
        private String checkIfProteinFDRPresentQuery = "PRAGMA table_info(TargetProteins)";

        /// <summary>
        /// loadRunData reads the selected columns by index: 0 PeptideId, 1 Sequence, 2
        /// ModifiedSequence, 3 MissedCleavages, 4 Intensity, 5 RetentionTime, 6 Charge, 7
        /// FirstScan, 8 LastScan, 9 MasterScanNumbers, 10 modification ID, 11 modification
        /// Position, 12 MatchConfidence, 13 Mass. Reordering these breaks the reader.
        /// </summary>
        private String basePeptideQuery = "Select A.PeptideId,  A.[Sequence], A.[ModifiedSequence], A.[MissedCleavages], A.[Intensity], A.[RetentionTime],  "
                + " A.[Charge], A.[FirstScan], A.[LastScan], A.[MasterScanNumbers], B.[FoundModificationsModificationID], B.[Position], A.[MatchConfidence], "
                + "A.[Mass] ";

        /// <summary>
        /// Appended after basePeptideQuery only when TargetPSMS has ApexRTmin, which makes it
        /// column 14. It has to come before the FROM clause.
        /// </summary>
        private String peptideQueryWithApexRT = ", A.[ApexRTmin] ";
        /// <summary>
        /// The left join to the modification table yields one row per found modification of a PSM,
        /// or one row with null columns 10 and 11 when it has none. {0} is the confidence threshold
        /// and {1} the quoted spectrum file name, both filled by getVersionSpecificPeptideQuery.
        /// Only rank-1 matches above the threshold are kept.
        /// </summary>
        private String peptideSelectionQuery = "FROM TargetPSMS A LEFT JOIN TargetPsmsFoundModifications B On A.[PeptideId] = B.[TargetPsmsPeptideID] AND A.[WorkflowID]= B.[TargetPsmsWorkflowID] "
                    + " LEFT JOIN WorkflowInputFiles D on D.[FileName] = A.[SpectrumFileName] WHERE A.[SearchEngineRank] <= 1 and A.[MatchConfidence] > {0} AND A.[SpectrumFileName] = {1}";

        /// <summary>
        /// Each row maps a PSM PeptideId (column 0) to a non-master protein's accession and
        /// description, and {0} is the protein FDR confidence threshold. Because the WHERE clause
        /// tests columns of B, rows with no matching protein are dropped despite the left join.
        /// </summary>
        private String proteinSelectionQueryWithProteinFDR = "Select A.[TargetPsmsPeptideID], B.[Accession], B.[Description] "
            + "From TargetProteinsTargetPSMS A LEFT JOIN TargetProteins B ON A.[TargetProteinsUniqueSequenceID] = B.[UniqueSequenceID] "
            + "WHERE B.[IsMasterProtein] = 0 and B.[ProteinFDRConfidence] > {0}";

        /// <summary>
        /// Same mapping without the FDR filter, for databases whose TargetProteins lacks
        /// ProteinFDRConfidence. It has no placeholder and is used unformatted.
        /// </summary>
        private String proteinSelectionQueryWithoutProteinFDR = "Select A.[TargetPsmsPeptideID], B.[Accession], B.[Description] "
            + "From TargetProteinsTargetPSMS A LEFT JOIN TargetProteins B ON A.[TargetProteinsUniqueSequenceID] = B.[UniqueSequenceID] "
            + "WHERE B.[IsMasterProtein] = 0";


        /// <summary>
        /// One ProteinGroup per accession across all result files loaded by this instance, so
        /// peptides from different files that name the same accession share one object.
        /// </summary>
        Dictionary<String, ProteinGroup> pgDictionary = new Dictionary<string, ProteinGroup>();

        /// <summary>
        /// Peptide-to-protein map per result file path. It is filled on the first run of that file
        /// and reused for the file's later runs.
        /// </summary>
        Dictionary<String, PeptideProteinGroupMap> pepPGMap = new Dictionary<string, PeptideProteinGroupMap>();

        public PDResultFileStrategyDAO(List<String> dbPaths) : base(dbPaths)
        {
            // Assigns the inherited modificationReader field the reader for this result-file
            // format.
            modificationReader = new PDResultFileModificationReader();
        }

        /// <summary>
        /// Informatation about protein accession number and description are located in a different table. PSM tables will not contain
        /// protein to peptide maps directly, but rather ion mapping IDs which need to be linked through.
        /// </summary>
        /// <param name="map"></param>
        /// <param name="exp"></param>
        /// <param name="resultFilePath"></param>
        private void loadProteinData(PeptideProteinGroupMap map, Experiment exp, String resultFilePath)
        {
            //Get the protein query. For ProteomeDiscoverer 2.0 the query cannot be executed with the protein FDR confidence.
            Boolean useProteinFDR = false;
            String proteinQuery = String.Empty;
            // Chooses the protein query from the database of the given result file.
            getVersionSpecificProteinQuery(daoDictionary[resultFilePath], exp, ref useProteinFDR, ref proteinQuery);

            //Load all protein data for the given raw file / ptmrc pair
            using (SQLiteDataReader proteinReader = daoDictionary[resultFilePath].getReader(proteinQuery))
            {
                try
                {
                    // HasRows guards an empty result. Setting the aborted flag stops reading
                    // partway, leaving the map only partly filled.
                    while (proteinReader.HasRows && proteinReader.Read() && !aborted)
                    {
                        Genesis.TransferObjects.ProteinGroup pg;
                        int PeptideID = proteinReader.GetInt32(0);
                        // Column 0 is the PSM PeptideId, 1 the accession and 2 the description.
                        String prim_acc = proteinReader.GetString(1), desc = proteinReader.GetString(2);

                        // reading may create a protein multiple times. 
                        // Since it's equal proteins, we will match created once
                        if (!pgDictionary.TryGetValue(prim_acc, out pg))
                        {
                            // The new group holds a single non-decoy Protein. Later rows with the
                            // same accession reuse this group, so it keeps the description of the
                            // first row seen.
                            pg = new Genesis.TransferObjects.ProteinGroup(Genesis.TransferObjects.ProteinType.Result, new List<Protein>()
                            {
                                new Protein(prim_acc, desc, "", false, Protein.EDecoyTypes.noDecoy)
                            });
                            pgDictionary.Add(prim_acc, pg);
                        }

                        List<Genesis.TransferObjects.ProteinGroup> l = null;
                        // A peptide mapped to several proteins gets one list entry per row. For
                        // example, PeptideId 7 with rows for accessions P1 and P2 ends with [group
                        // P1, group P2]. A repeated row adds the same group again.
                        if (!map.map.TryGetValue(PeptideID, out l))
                        {
                            l = new List<Genesis.TransferObjects.ProteinGroup>();
                            map.map.Add(PeptideID, l);
                        }
                        l.Add(pg);
                    }
                }
                catch (Exception e)
                {
                    // Any read or cast failure, such as a null column passed to GetString, marks
                    // the whole experiment invalid. The map keeps what was added before the
                    // failure, and the caller still goes on to read PSMs.
                    exp.Valid = false;
                    Console.Write(e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Picks between the two protein queries by scanning the columns of TargetProteins. For
        /// example, columns UniqueSequenceID, Accession and ProteinFDRConfidence give the FDR query
        /// with {0} replaced by the experiment's confidence threshold.
        /// </summary>
        private void getVersionSpecificProteinQuery(SqliteDao dao, Experiment exp, ref Boolean useProteinFDR, ref string proteinQuery)
        {
            using (SQLiteDataReader reader = dao.getReader(checkIfProteinFDRPresentQuery))
            {
                while (reader.HasRows && reader.Read() && !aborted)
                {
                    String name = reader["name"].ToString();
                    if (name.Equals("ProteinFDRConfidence"))
                    {
                        proteinQuery = proteinSelectionQueryWithProteinFDR;
                        useProteinFDR = true;
                        // Breaking here stops later column rows from resetting the query to the
                        // non-FDR variant.
                        break;
                    }
                    proteinQuery = proteinSelectionQueryWithoutProteinFDR;
                }
            }

            if (useProteinFDR)
            {
                // Only the FDR variant contains {0}.
                proteinQuery = String.Format(proteinQuery, exp.ConfidenceLevelThreshold.ToString());
            }
        }

        /// <summary>
        /// Completes the query the caller started from basePeptideQuery. It appends ApexRTmin when
        /// TargetPSMS has that column, then the FROM/WHERE clause, then fills in the threshold and
        /// this run's spectrum file name. useApexRT tells the reader whether column 14 exists.
        /// </summary>
        private void getVersionSpecificPeptideQuery(SqliteDao dao, LcRun run, Experiment exp, ref Boolean useApexRT, ref string peptideQuery)
        {
            using (SQLiteDataReader reader = dao.getReader(checkIfApexRTPresentQuery))
            {
                String peptideExperimentSelect = peptideSelectionQuery;
                while (reader.HasRows && reader.Read() && !aborted)
                {
                    String name = reader["name"].ToString();
                    if (name.Equals("ApexRTmin"))
                    {
                        // Appending inside the column loop adds the column once, since a column
                        // name occurs once per table.
                        peptideQuery += peptideQueryWithApexRT;
                        useApexRT = true;
                        continue;
                    }
                }
                // Appended after the loop so the optional column stays in the select list ahead of
                // FROM.
                peptideQuery += peptideExperimentSelect;
            }

            // The file name is the raw name plus extension, wrapped in double quotes with inner
            // quotes doubled. For example, A with .raw becomes "A.raw", and a"b with .raw becomes
            // "a""b.raw".
            peptideQuery = string.Format(peptideQuery, exp.ConfidenceLevelThreshold.ToString(), "\"" + (run.RawFileName + run.RawFileExtension).Replace("\"", "\"\"") + "\"");
        }

        /// <summary>
        /// For each run: report progress, skip aborted runs and runs whose result file has no open
        /// database, load or reuse the file's protein map, load modifications, build the query,
        /// then fold PSM rows into precursors. A failure while reading one run marks the experiment
        /// invalid, and the next run is still processed.
        /// </summary>
        public override void loadRunData(Experiment exp, Boolean loadAdditionalQcData = false)
        {
            int percentage = 0;
            int total = exp.Count;

            //load data for all runs selected
            foreach (LcRun run in exp)
            {
                // Progress advances before the skip checks, so skipped runs still count toward
                // total.
                OnRunDataLoadingProgressChanged(++percentage, total);

                SqliteDao dao = null;
                if (run.Abort)
                    continue;
                if (!daoDictionary.TryGetValue(run.ExpFilePath, out dao))
                    continue;

                String postTranslationalModifications = String.Empty;

                PeptideProteinGroupMap pgMap;
                // The protein map must exist before PSMs are read, because rows whose PeptideId is
                // not in it are skipped.
                if (!pepPGMap.TryGetValue(run.ExpFilePath, out pgMap))
                {
                    pgMap = new PeptideProteinGroupMap();
                    pepPGMap[run.ExpFilePath] = pgMap;

                    loadProteinData(pgMap, exp, run.ExpFilePath);
                }

                // Called before the PSM loop, which looks up modDictionary and
                // noLabelModDictionary for every row.
                loadModifications(dao, run);

                //Load all peptide PSM data for the given raw file / ptmrc pair
                Boolean useApexRT = false;
                String peptideQuery = basePeptideQuery;

                //Get the peptide query. For ProteomeDiscoverer 2.0 the query cannot be executed with any RT fields.
                getVersionSpecificPeptideQuery(dao, run, exp, ref useApexRT, ref peptideQuery);

                using (SQLiteDataReader psmReader = dao.getReader(peptideQuery))
                {
                    try
                    {
                        // -1 means no peptide is open yet. Rows are grouped by consecutive equal
                        // PeptideId, so a peptide is finished when a different ID arrives.
                        int lastPeptideID = -1;
                        //MS2Spectra is a shelf object and included in the peptide class.
                        MS2Spectra psm = new MS2Spectra();
                        psm.QValue = 0.0f;

                        Precursor pep = new Precursor();
                        // State of the open peptide: non-label and label modifications keyed by
                        // residue position, plus every modification keyed by title for attaching
                        // to the channel and experiment. All three are cleared when the peptide is
                        // finished.
                        Dictionary<int, List<ModificationObject>> parsedModMap = new Dictionary<int, List<ModificationObject>>();
                        Dictionary<int, List<ModificationObject>> parsedLabelModMap = new Dictionary<int, List<ModificationObject>>();
                        Dictionary<string, ModificationObject> addedMods = new Dictionary<string, ModificationObject>();
                        HashSet<string> modifiedPeptides = new HashSet<string>();
                        List<Protein> l = new List<Protein>();

                        //Get all Peptide PSMs
                        while (psmReader.HasRows && psmReader.Read() && !aborted)
                        {
                            int pepID = psmReader.GetInt32(0);//peptideid
                            // PSMs with no protein mapping are dropped. This also guarantees that
                            // pgMap.map[lastPeptideID] finds an entry when a peptide is finished.
                            if (!pgMap.map.ContainsKey(pepID))
                                continue;

                            String sequence = psmReader.GetString(1);
                            String modifiedSequence = psmReader.GetString(2);
                            byte mc = (byte)psmReader.GetInt16(3);

                            float area = psmReader.GetFloat(4);
                            // Column 5 (RetentionTime) is the fallback for MS1ApexRT when
                            // ApexRTmin is absent or null.
                            float apexRt = psmReader.GetFloat(5);
                            double mass = psmReader.GetDouble(13);
                            float? mrt = null;
                            if (useApexRT)
                            {
                                // ApexRTmin can be null on a row. mrt then stays null and the
                                // fallback applies.
                                if (!psmReader.IsDBNull(14))
                                {
                                    mrt = psmReader.GetFloat(14);
                                }
                            }
                            byte charge = psmReader.GetByte(6);
                            int ms2spec;
                            int.TryParse(psmReader.GetString(9), out ms2spec);
                            int fsn = psmReader.GetInt32(7);
                            int lsn = psmReader.GetInt32(8);

                            int? msFragModPos = null;
                            // Columns 10 and 11 are null when the left join found no modification
                            // for the PSM.
                            if (!psmReader.IsDBNull(10))
                                msFragModPos = psmReader.GetInt32(10);
                            int? aaPosition = null;
                            if (!psmReader.IsDBNull(11))
                                aaPosition = psmReader.GetInt32(11);

                            // Column 12 is MatchConfidence, which is later stored as the PSM's
                            // ConfidenceLevel.
                            int modifiedSequencePosition = psmReader.GetInt16(12);

                            Dictionary<int, int> positionMap = new Dictionary<int, int>();
                            ModificationObject mo;
                            // A row carries at most one modification, and IDs unknown to
                            // modDictionary are ignored. Anywhere-modifications use the database
                            // Position. Terminal ones take their position from getTermPosition,
                            // given the sequence length.
                            if (msFragModPos != null && modDictionary.TryGetValue((int)msFragModPos, out mo))
                            {
                                if (mo.isAnywhere())
                                {
                                    positionMap.Add((int)msFragModPos, (int)aaPosition);
                                }
                                else
                                {
                                    positionMap.Add((int)msFragModPos, mo.getTermPosition(sequence.Length));
                                }
                            }

                            // A new PeptideId closes the previous peptide before this row's data
                            // starts the next one. For example, rows (7, mod X at 3), (7, mod Y at
                            // 5), (9, none) make PeptideId 7 a single PSM with two modifications,
                            // closed when 9 arrives.
                            if (pepID != lastPeptideID)
                            {
                                if (lastPeptideID != -1)
                                {
                                    String primaryIsotopeCMID = String.Empty, primaryMoleculeID = String.Empty, secondaryIsotopeCMID = String.Empty,
                                        isotopes = String.Empty, secondaryMoleculeID = String.Empty, intMID = String.Empty;
                                    // Builds primary and secondary canonical IDs from the sequence
                                    // and the two modification maps. The primary ID plus charge
                                    // identifies the precursor, and the secondary ID identifies
                                    // the channel.
                                    GenerateCanonicalMoleculeID.generate(pep.StrippedSequenceWithTerminals, parsedModMap, parsedLabelModMap,
                                        ref primaryIsotopeCMID, ref primaryMoleculeID, ref isotopes, ref secondaryIsotopeCMID, ref secondaryMoleculeID, ref intMID);


                                    // Cleared right after use, so the current row's modification,
                                    // added below, starts the new peptide's maps.
                                    parsedModMap.Clear();
                                    parsedLabelModMap.Clear();

                                    //Check if precursor is contained in the Experiment.
                                    String pSpecIndex = primaryIsotopeCMID + '.' + pep.Charge;
                                    Precursor pInfo = run.findPrecursor(pSpecIndex);
                                    FragmentGroup sInfo = null;

                                    // An existing precursor with the same key receives this PSM,
                                    // placed in a new channel if its secondary ID is not present
                                    // yet.
                                    if (pInfo != null)
                                    {
                                        sInfo = pInfo.findChannelFromCMID(secondaryIsotopeCMID);
                                        if (sInfo == null)
                                        {
                                            sInfo = new FragmentGroup(pInfo.PrecursorMeta.getChannelMetaFromCMID(secondaryIsotopeCMID, true));
                                            pInfo.addChannel(sInfo);
                                        }

                                        //Add PSM and PepID to file

                                        sInfo.addPSM(psm);

                                    }
                                    else
                                    {
                                        //Generate protContainer
                                        PrecursorMetaContainer ptmc = exp.getPrecursorMeta(primaryIsotopeCMID, pep.Charge, pSpecIndex);

                                        //new pep Info
                                        pInfo = new Precursor(ptmc);

                                        //new quant info
                                        FragmentGroup qInfo = new FragmentGroup(pInfo.PrecursorMeta.getChannelMetaFromCMID(secondaryIsotopeCMID, true));
                                        sInfo = qInfo;

                                        // Interning makes equal IDs across channels share one
                                        // string instance.
                                        qInfo.Meta.CanonicalMoleculeID = string.Intern(secondaryIsotopeCMID);
                                        qInfo.Meta.MoleculeId = string.Intern(secondaryMoleculeID);
                                        qInfo.Meta.IntMID = intMID;

                                        qInfo.addPSM(psm);

                                        pInfo.PrecursorMeta.MissedCleavages = pep.MissedCleavages;
                                        pInfo.PrecursorMeta.SEAnnotatedLeadingProteinIds = pep.SEAnnotatedLeadingProteinIds;
                                        pInfo.PrecursorMeta.SearchEngineModifiedSequence = primaryIsotopeCMID;
                                        pInfo.PrecursorMeta.IntPMID = isotopes;

                                        pInfo.PrecursorMeta.PrimaryIsotopeCanonicalMoleculeID = primaryIsotopeCMID;
                                        pInfo.PrecursorMeta.StrippedSequence = pep.StrippedSequence;
                                        pInfo.PrecursorMeta.PrimaryMoleculeId = primaryMoleculeID;

                                        // Protein groups are attached only when the precursor is
                                        // created. A later peptide that resolves to the same key
                                        // adds its PSM but not its protein groups.
                                        pInfo.addProteinGroups(pgMap.map[lastPeptideID], Genesis.TransferObjects.ProteinGroupType.aggregate);
                                        pInfo.addChannel(qInfo);
                                        pInfo.Invalid = pep.Invalid;//peptide valid
                                        run.addPrecursor(pInfo);
                                    }

                                    // Modifications go to whichever channel received the PSM, and
                                    // also to the experiment.
                                    foreach (ModificationObject m in addedMods.Values)
                                    {
                                        sInfo.addModification(m);
                                        exp.addModification(m);
                                    }
                                    addedMods.Clear();

                                }
                                else
                                {
                                    // First peptide of the run, so there is nothing to close yet.
                                    lastPeptideID = pepID;
                                }
                                // The PSM and peptide take scan, intensity, retention time,
                                // charge, sequence and missed cleavages from the first row of the
                                // group. Later rows with the same PeptideId only add
                                // modifications.
                                psm = new MS2Spectra();
                                psm.Significant = true;
                                psm.Ms2ScanNumber = fsn;
                                psm.Ms1Quantity = area;
                                // ApexRTmin is preferred over RetentionTime when present.
                                if (mrt.HasValue)
                                {
                                    psm.MS1ApexRT = (float)mrt;
                                }
                                else
                                {
                                    psm.MS1ApexRT = apexRt;
                                }
                                psm.ConfidenceLevel = (byte)modifiedSequencePosition;

                                psm.QValue = 0.0f;

                                pep = new Precursor();
                                pep.PrecursorMeta.StrippedSequence = sequence;
                                pep.PrecursorMeta.Charge = charge;
                                pep.PrecursorMeta.MissedCleavages = mc;


                                lastPeptideID = pepID;
                                l.Clear();
                                modifiedPeptides.Clear();
                            }
                            // Applied after the boundary block so this row's modification lands in
                            // the peptide it belongs to. Titles listed in noLabelModDictionary go
                            // to the non-label map and all others to the label map. Several
                            // modifications at one position share a list.
                            foreach (KeyValuePair<int, int> entry in positionMap)
                            {
                                ModificationObject mmm = modDictionary[entry.Key];
                                if (noLabelModDictionary.ContainsKey(mmm.Title))
                                {
                                    List<ModificationObject> ll;
                                    if (!parsedModMap.TryGetValue(entry.Value, out ll))
                                    {
                                        ll = new List<ModificationObject>();
                                        parsedModMap[entry.Value] = ll;
                                    }
                                    ll.Add(mmm);
                                }
                                else
                                {
                                    List<ModificationObject> ll;
                                    if (!parsedLabelModMap.TryGetValue(entry.Value, out ll))
                                    {
                                        ll = new List<ModificationObject>();
                                        parsedLabelModMap[entry.Value] = ll;
                                    }
                                    ll.Add(mmm);

                                }

                                // Keyed by title, so a modification found at two positions is
                                // attached only once.
                                addedMods[mmm.Title] = mmm;
                            }
                            //End Get all Peptide PSMs

                        }

                        // The last gathered peptide has no following PeptideId to close it, so it
                        // is added here in the same way, unless loading was aborted.
                        if (lastPeptideID != -1 && !aborted)
                        {
                            String primaryIsotopeCMID = String.Empty, primaryMoleculeID = String.Empty, secondaryIsotopeCMID = String.Empty,
                                isotopes = String.Empty, secondaryMoleculeID = String.Empty, intMID = String.Empty;
                            GenerateCanonicalMoleculeID.generate(pep.StrippedSequenceWithTerminals, parsedModMap, parsedLabelModMap,
                                ref primaryIsotopeCMID, ref primaryMoleculeID, ref isotopes, ref secondaryIsotopeCMID, ref secondaryMoleculeID, ref intMID);

                            parsedModMap.Clear();
                            parsedLabelModMap.Clear();

                            String pSpecIndex = primaryIsotopeCMID + '.' + pep.Charge;
                            Precursor pInfo = run.findPrecursor(pSpecIndex);
                            FragmentGroup sInfo = null;

                            if (pInfo != null)
                            {
                                sInfo = pInfo.findChannelFromCMID(secondaryIsotopeCMID);
                                if (sInfo == null)
                                {
                                    sInfo = new FragmentGroup(pInfo.PrecursorMeta.getChannelMetaFromCMID(secondaryIsotopeCMID, true));
                                    pInfo.addChannel(sInfo);
                                }

                                sInfo.addPSM(psm);
                            }
                            else
                            {
                                PrecursorMetaContainer ptmc = exp.getPrecursorMeta(primaryIsotopeCMID, pep.Charge, pSpecIndex);

                                pInfo = new Precursor(ptmc);

                                FragmentGroup qInfo = new FragmentGroup(pInfo.PrecursorMeta.getChannelMetaFromCMID(secondaryIsotopeCMID, true));
                                sInfo = qInfo;

                                qInfo.Meta.CanonicalMoleculeID = string.Intern(secondaryIsotopeCMID);
                                qInfo.Meta.MoleculeId = string.Intern(secondaryMoleculeID);
                                qInfo.Meta.IntMID = intMID;

                                qInfo.addPSM(psm);

                                pInfo.PrecursorMeta.MissedCleavages = pep.MissedCleavages;
                                pInfo.PrecursorMeta.SEAnnotatedLeadingProteinIds = pep.SEAnnotatedLeadingProteinIds;
                                pInfo.PrecursorMeta.SearchEngineModifiedSequence = primaryIsotopeCMID;
                                pInfo.PrecursorMeta.IntPMID = isotopes;

                                pInfo.PrecursorMeta.PrimaryIsotopeCanonicalMoleculeID = primaryIsotopeCMID;
                                pInfo.PrecursorMeta.StrippedSequence = pep.StrippedSequence;
                                pInfo.PrecursorMeta.PrimaryMoleculeId = primaryMoleculeID;

                                pInfo.addProteinGroups(pgMap.map[lastPeptideID], Genesis.TransferObjects.ProteinGroupType.aggregate);
                                pInfo.addChannel(qInfo);
                                pInfo.Invalid = pep.Invalid;//peptide valid
                                run.addPrecursor(pInfo);
                            }

                            foreach (ModificationObject m in addedMods.Values)
                            {
                                sInfo.addModification(m);
                                exp.addModification(m);
                            }
                            addedMods.Clear();
                        }
                    }
                    catch (Exception e)
                    {
                        // The peptide still being collected is lost, the experiment is marked
                        // invalid, and later runs are still loaded.
                        exp.Valid = false;
                        Console.Write(e.StackTrace);
                    }

                }
            }
            parser.clear();
        }

        /// <summary>
        /// Builds one LcRun for each .raw input file of every open result database, without reading
        /// PSMs. Runs are keyed by file name, with a counter suffix for repeated names, and each is
        /// announced through OnRunAdded.
        /// </summary>
        public override Dictionary<String, LcRun> getEmptyRuns(Boolean collectRunQcData = true)
        {
            Dictionary<String, LcRun> runs = new Dictionary<string, LcRun>();

            foreach (KeyValuePair<String, SqliteDao> dao in daoDictionary)
            {
                using (SQLiteDataReader runReader = dao.Value.getReader(runQuery))
                {
                    // A row that fails to read is reported and skipped, and the loop continues
                    // with the next row.
                    while (runReader.Read() && !aborted)
                    {
                        try
                        {
                            int expName = runReader.GetInt32(0);
                            String name = runReader.GetString(1);
                            String rawFile = runReader.GetString(2);

                            // The Equals test is case-sensitive, so a physical file ending in .RAW
                            // is skipped.
                            if (Path.GetExtension(rawFile) != null && Path.GetExtension(rawFile).Equals(".raw"))
                            {
                                LcRun run = new LcRun();
                                // A non-empty configured raw file path overrides the directory
                                // stored in the result file.
                                run.RawFileDirectoryPath = String.IsNullOrEmpty(GenesisEnvironmentUtil.Util.getGenesisRawFilePath()) ? Path.GetDirectoryName(rawFile) : GenesisEnvironmentUtil.Util.getGenesisRawFilePath();
                                run.RawFileExtension = Path.GetExtension(rawFile);
                                run.RawFileName = Path.GetFileNameWithoutExtension(rawFile);
                                run.SearchEngineFileName = Path.GetFileNameWithoutExtension(rawFile);
                                name = Path.GetFileNameWithoutExtension(name);
                                run.RawFileExists = false;

                                // loadRunData uses ExpFilePath to find this run's database and
                                // protein map.
                                run.FileId = expName;
                                run.ExpFilePath = dao.Key;
                                run.SearchExperimentName = Path.GetFileNameWithoutExtension(dao.Key);
                                run.SearchEngine = SearchEngine.PD;
                                // SearchResultDirectoryPath is set only when the key is an
                                // existing file.
                                if (File.Exists(dao.Key))
                                {
                                    run.SearchResultDirectoryPath = Path.GetDirectoryName(dao.Key);
                                }

                                // On a name clash, the stored run's FileNameCounter is incremented
                                // and appended to the name. If counters start at 0, three files
                                // named A get the keys A, A1 and A2.
                                String runNamePlusCounter = run.SearchEngineFileName;
                                LcRun inD;
                                while (runs.TryGetValue(runNamePlusCounter, out inD))
                                {
                                    inD.FileNameCounter++;

                                    runNamePlusCounter = inD.SearchEngineFileName + inD.FileNameCounter;
                                }
                                runs.Add(runNamePlusCounter, run);
                                OnRunAdded(run);
                            }
                        }
                        catch (Exception e)
                        {
                            Console.Write(e.StackTrace);
                        }
                    }
                }
            }
            return runs;
        }

        public override bool allowExternaProteinAnnotation()
        {
            return false;
        }
    }

    /// <summary>
    /// Maps a PSM PeptideId to the protein groups read for it from one result file.
    /// </summary>
    public class PeptideProteinGroupMap
    {
        public Dictionary<int, List<Genesis.TransferObjects.ProteinGroup>> map = new Dictionary<int, List<Genesis.TransferObjects.ProteinGroup>>();
    }
}
