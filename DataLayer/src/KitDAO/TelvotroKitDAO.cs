/*
 * Merges one or more kit files into an Experiment. For each kit, it folds the kit's metadata into
 * a shared merged-metadata dictionary and records the kit's FASTA files with their digest options.
 * It then reads the kit's table row by row, building runs, precursors, channel fragment groups,
 * PSMs and fragment ions. A row whose precursor key matches the previous row's precursor extends
 * that precursor; any other row looks up or creates its run and precursor. After all kits, the
 * merged version, metadata, FASTA list and digest list are written to the experiment, and runs
 * that no kit row reached are aborted. The instance fields are never cleared, so they keep
 * accumulating if loadKits is called more than once.
 */
using System;
using System.Collections.Generic;

using ProteomicsTools.Molecule;
using MessageLoggerNS;

using ProteomicsTools.TransferObjects;
using Digestion;
using ProteomicsTools.Parser;
using ReaderInterface;

using Genesis.TransferObjects;
using ProteomicsTools.Data.TransitionMeasurement;
using FragLib.TransferObjects;
using KitFilePackageManagement;

namespace DataLayer.KitDAO {

    public class TelvotroKitDAO {
        /// <summary>
        /// Set only in the catch block of loadKits and never reset.
        /// </summary>
        public bool pipelineError = false;
        /// <summary>
        /// Set by abort() and checked before each kit and at each row read; it is never reset, so
        /// once set, every later loadKits call stops at its first kit.
        /// </summary>
        public bool pipelineUserAborted = false;
        /// <summary>
        /// Raw file name to run, seeded from the experiment's runs and extended with runs created
        /// from kit rows; at the end, every entry not visited by a row is aborted.
        /// </summary>
        private Dictionary<string, LcRun> runMap = new Dictionary<string, LcRun>();
        private HashSet<string> excludedRuns = new HashSet<string>();
        /// <summary>
        /// Collects keys from every kit's generateKitMetaInfo call and is handed to the experiment
        /// by reference when the merge completes.
        /// </summary>
        private Dictionary<string, string> mergedMetaInfo = new Dictionary<string, string>();
        /// <summary>
        /// Holds one entry per distinct FASTA file under Equals, in order of first appearance; the
        /// final FASTA and digest lists are built from this order.
        /// </summary>
        private List<CollapsedFastaFile> uniqueCollapsedFastaFileList = new List<CollapsedFastaFile>();

        public TelvotroKitDAO()
            : base() {
        }

        /// <summary>
        /// Finds the entry whose FASTA equals the given file by a linear scan, or creates and
        /// appends one, so the list never holds two entries for equal files.
        /// </summary>
        private CollapsedFastaFile getCollapsedFastaFile(ManagedFASTAFile currFastaFile) {
            CollapsedFastaFile currCollapsedFastaFile = null;

            foreach (CollapsedFastaFile fastaFileEntry in this.uniqueCollapsedFastaFileList) {
                if (fastaFileEntry.myFasta.Equals(currFastaFile)) {
                    currCollapsedFastaFile = fastaFileEntry;
                    break;
                }
            }
            if (currCollapsedFastaFile == null) {
                currCollapsedFastaFile = new CollapsedFastaFile(currFastaFile);
                this.uniqueCollapsedFastaFileList.Add(currCollapsedFastaFile);
            }

            return currCollapsedFastaFile;
        }

        /// <summary>
        /// Pairs digest options with FASTA files. With one FASTA file, every digest option is
        /// attached to it; for example, options [x, y] with file A give A→x, y. With equal counts,
        /// option i goes to file i; for example, [x, y, z] with [A, B, C] give A→x, B→y, C→z. Any
        /// other count mismatch, or a null tuple or array, records nothing.
        /// </summary>
        private void populateCollapsedFastaFileRepository(Tuple<DigestOptions[], ManagedFASTAFile[]> currKitInfo) {
            if (currKitInfo != null && currKitInfo.Item1 != null && currKitInfo.Item2 != null) {
                DigestOptions[] currDigestOptions = currKitInfo.Item1;
                ManagedFASTAFile[] currFastaFiles = currKitInfo.Item2;
                if (currFastaFiles.Length == 1) {
                    ManagedFASTAFile currFastaFile = currFastaFiles[0];
                    CollapsedFastaFile currCollapsedFastaFile = getCollapsedFastaFile(currFastaFile);
                    for (int index = 0; index < currDigestOptions.Length; index++) {
                        DigestOptions currDigestOptionEntry = currDigestOptions[index];
                        currCollapsedFastaFile.addDigestOption(currDigestOptionEntry);
                    }

                } else if (currFastaFiles.Length == currDigestOptions.Length) {
                    for (int index = 0; index < currFastaFiles.Length; index++) {
                        ManagedFASTAFile currFastaFile = currFastaFiles[index];
                        DigestOptions currDigestOption = currDigestOptions[index];
                        CollapsedFastaFile currCollapsedFastaFile = getCollapsedFastaFile(currFastaFile);
                        currCollapsedFastaFile.addDigestOption(currDigestOption);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one kit's metadata to mergedMetaInfo. A kit that was itself produced by a merge has
        /// its existing merged-experiment entries copied. Any other kit gets new keys built from a
        /// token derived from its unique ID. The copy path uses the indexer, so a later kit
        /// overwrites equal keys. The new-key path uses Add, so a key that already exists throws,
        /// and loadKits turns that exception into an experiment abort.
        /// </summary>
        private void generateKitMetaInfo(KitFileManager kit, int index) {
            Dictionary<string, string> metaInfo = kit.getMetaData();
            string currTransfer = null;
            bool isMerged = false;
            // determine if the merging is being performed on a previously merged kit
            if (metaInfo.TryGetValue(SpectralLibraryExtension.KIT_EXPERIMENT_SUMMARY_INFO_KEY, out currTransfer)) {
                // The summary is a list of major-separated entries, each holding minor-separated
                // key and value. Split always returns at least one element, so reading
                // currMinors[0] cannot go out of range. A value that is not a bool leaves isMerged
                // false, and a repeated flag makes the last one win.
                foreach (string currMajor in (currTransfer.Split(SpectralLibraryExtension.GENESISOPTIONSMAJORSEPARATOR))) {
                    string[] currMinors = currMajor.Split(SpectralLibraryExtension.GENESISOPTIONSMINORSEPARATOR);
                    if (currMinors[0].Equals(SpectralLibraryExtension.KIT_META_ISMERGED_KEY) && currMinors.Length == 2) {
                        bool.TryParse(currMinors[1], out isMerged);
                    }
                }
            }         
            string mergedKitExperimentHeaderToken = SpectralLibraryExtension.getMergedKitExperimentHeaderToken(kit.getUniqueID());
            // A previously merged kit already carries namespaced entries for each of its source
            // kits, so these are kept rather than wrapped under a new token.
            if (isMerged) {
                foreach (KeyValuePair<string, string> kvPair in metaInfo) {
                    if (kvPair.Key.StartsWith(SpectralLibraryExtension.MERGED_KIT_EXPERIMENT_KEY_HEADER)) {
                        this.mergedMetaInfo[kvPair.Key] = kvPair.Value;
                    }
                }
            } else {
                string mergedKitExperimentHeader = SpectralLibraryExtension.getMergedKitExperimentHeader(mergedKitExperimentHeaderToken);
                string mergedKitExperimentLogHeader = SpectralLibraryExtension.getMergedKitExperimentLogHeader(mergedKitExperimentHeaderToken);
                string summaryFragment = SpectralLibraryExtension.getKitExperimentSummaryInfo(metaInfo);
                string mergedKitNameKey = SpectralLibraryExtension.getKitNameKey(mergedKitExperimentHeaderToken);
                string kitLog = SpectralLibraryExtension.getKitLogInfo(metaInfo);
                
                // The kit name is stored only together with a summary; a kit without summary info
                // contributes no name entry.
                if (summaryFragment != null) {
                    this.mergedMetaInfo.Add(mergedKitNameKey, kit.getKitName());
                    this.mergedMetaInfo.Add(mergedKitExperimentHeader, summaryFragment);
                }
                if (kitLog != null) {
                    this.mergedMetaInfo.Add(mergedKitExperimentLogHeader, kitLog);
                }
                foreach (KeyValuePair<string, string> kvPair in metaInfo) {
                    // Each per-run key is rewritten under this kit's token, so run entries from
                    // different kits land under separate keys.
                    if (kvPair.Key.StartsWith(SpectralLibraryExtension.KIT_RUN_KEY_HEADER)) {
                        string innerKey = SpectralLibraryExtension.getMergedKitRunHeaderKey(mergedKitExperimentHeaderToken, kvPair.Key);
                        string meta = kvPair.Value;
                        this.mergedMetaInfo.Add(innerKey, meta);
                    }
                }

            }

        }

        /// <summary>
        /// Merges the kits in list order into eExperiment. Each kit's header row maps column names
        /// to positions, and each later row adds one fragment ion. Per-kit format errors are logged
        /// and the next kit is still processed. Any exception aborts the whole experiment, leaving
        /// whatever had been merged up to that point in place.
        /// </summary>
        public void loadKits(Experiment eExperiment, List<KitFileManager> kits) {
            HashSet<string> visitedRuns = new HashSet<string>();

            // The indexer is used, so if two runs share a raw file name, the later one is kept.
            foreach (LcRun currLcRun in eExperiment) {
                this.runMap[currLcRun.RawFileName] = currLcRun;
            }

            // Tracks the highest export version across all kits processed, compared by enum order.
            EnvironmentVariables.SoftwareVersionType maxVersion = EnvironmentVariables.SoftwareVersionType.UNKNOWN;

            try {
                for (int kitIndex = 0; kitIndex < kits.Count; kitIndex++) {
                    KitFileManager currKit = kits[kitIndex];
                  
                    MessageLogger.getInstance().logLine("Loading " + currKit.getKitName() +"...",
                            ErrorLevel.NOTIFY, MessageType.PERMANENT, null, eExperiment.getMessageChannel());
                    // Checked after the "Loading" message, so an abort still logs the kit it stops
                    // at.
                    if (this.pipelineUserAborted) {
                        break;
                    }
                    Tuple<DigestOptions[], ManagedFASTAFile[]> kitFastaInfo = currKit.getUsedFASTAFiles();
                    generateKitMetaInfo(currKit, kitIndex + 1);
                    populateCollapsedFastaFileRepository(kitFastaInfo);
                    EnvironmentVariables.SoftwareVersionType currVersion = currKit.getExportVersion();
                    if (maxVersion < currVersion) {
                        maxVersion = currVersion;
                    }
                    IReader currKitReader = currKit.getKitReader(true);
                    string line = null;
                    bool isHeader = true;

                    // Every EnumMTFKeys name starts at -1, meaning the column is absent. The
                    // header row then sets the position of each name it contains. Header names
                    // outside the enum are ignored, and a repeated name keeps its last position.
                    Dictionary<string, int> tIndexMap = new Dictionary<string, int>();
                    foreach (EnumMTFKeys currKitHeader in Enum.GetValues(typeof(EnumMTFKeys))) {
                        tIndexMap[currKitHeader.ToString()] = -1;
                    }
            
                    // precursorAccepted carries over from the row that started the current
                    // precursor. validFormat is declared per kit, so one bad kit does not block
                    // the next.
                    bool precursorAccepted = true;
                    bool validFormat = true;

                    Precursor targetPrecursor = null;
                    FragmentGroup targetFragmentGroup = null;
                    MS2Spectra targetPSM = null;
                    // ReadLine runs before the other checks, and validFormat is only tested at the
                    // top of the loop. As a result, a row that fails validation is still fully
                    // processed before the loop ends.
                    while ((line = currKitReader.ReadLine()) != null && validFormat && !pipelineUserAborted) {
                        // Each column is read by its header position, so a row with fewer fields
                        // than a mapped position throws an index exception, which the outer catch
                        // turns into an experiment abort.
                        String[] currPepInfo = line.Split(KitFileManager.KITSEPARATOR);
                        if (isHeader) {
                            isHeader = false;
                            for (int index = 0; index < currPepInfo.Length; index++) {
                                if (tIndexMap.ContainsKey(currPepInfo[index])) {
                                    tIndexMap[currPepInfo[index]] = index;
                                }
                            }
                        } else {
                            // Columns with an else branch that clears validFormat are required.
                            // Ion number, relative rank, q value, spectral hits and the molecule
                            // ID columns are optional and keep their defaults when absent. Parsed
                            // columns clear validFormat on a parse failure, except spectral hits.
                            byte ionCharge = 0;        
                            if (tIndexMap[EnumMTFKeys.KIT_FRAG_ION_CHARGE.ToString()] >= 0) {
                                validFormat = byte.TryParse(currPepInfo[tIndexMap[EnumMTFKeys.KIT_FRAG_ION_CHARGE.ToString()]],
                                    out ionCharge);
                            } 
                            else {
                                validFormat = false;
                            }
                            ushort ionNumber = 0;        
                            if (tIndexMap[EnumMTFKeys.KIT_FRAG_ION_NUMBER.ToString()] >= 0) {
                                validFormat &= ushort.TryParse(currPepInfo[tIndexMap[EnumMTFKeys.KIT_FRAG_ION_NUMBER.ToString()]], out ionNumber);
                            } 
                            // This default survives only when the column is absent, and that case
                            // already marks the row invalid. TryParse ignores case here.
                            IonTypes ionType = IonTypes.ion_b | IonTypes.ion_y;

                            if (tIndexMap[EnumMTFKeys.KIT_FRAG_ION_TYPE.ToString()] >= 0) {
                                validFormat &= Enum.TryParse<IonTypes>(currPepInfo[tIndexMap[EnumMTFKeys.KIT_FRAG_ION_TYPE.ToString()]], true, out ionType);
                            } else {
                                validFormat = false;
                            }
                            // The loss defaults to no loss. A known loss name, matched ignoring
                            // case, maps to its common loss type; Enum.TryParse also accepts
                            // numeric text. Any other text creates a new loss type through the
                            // factory, so the loss column never invalidates a row by its content.
                            LossType lossType = CommonFragmentLossTypesFactory.getInstance().
                                    getCommonLossType(CommonLossTypes.NO_LOSS);
                            if (tIndexMap[EnumMTFKeys.KIT_FRAG_NEUTRAL_LOSS_TYPE.ToString()] >= 0) {
                                CommonLossTypes lossTypeIndex;
                                if (!Enum.TryParse<CommonLossTypes>(
                                        currPepInfo[tIndexMap[EnumMTFKeys.KIT_FRAG_NEUTRAL_LOSS_TYPE.ToString()]], true, out lossTypeIndex)) {

                                    lossType = CommonFragmentLossTypesFactory.getInstance().getNewLossType(currPepInfo[tIndexMap[EnumMTFKeys.KIT_FRAG_NEUTRAL_LOSS_TYPE.ToString()]]);
                                } else {
                                    lossType = CommonFragmentLossTypesFactory.getInstance().getCommonLossType(lossTypeIndex);
                                }
                            } else {
                                validFormat = false;
                            }

                            double fragmentRelativeIntensity = double.NaN;
                            if (tIndexMap[EnumMTFKeys.KIT_FRAG_RELATIVE_INTENSITY.ToString()] >= 0) {
                                validFormat &= EnvironmentVariables.Util.TrySafeParse(
                                    currPepInfo[tIndexMap[EnumMTFKeys.KIT_FRAG_RELATIVE_INTENSITY.ToString()]], false, out fragmentRelativeIntensity);
                            } else {
                                validFormat = false;
                            }

                            float fragmentIntensity = 0;
                            if (tIndexMap[EnumMTFKeys.KIT_FRAG_ION_INTENSITY.ToString()] >= 0) {
                                validFormat &= float.TryParse(
                                    currPepInfo[tIndexMap[EnumMTFKeys.KIT_FRAG_ION_INTENSITY.ToString()]], out fragmentIntensity);
                            } else {
                                validFormat = false;
                            }

                            float kitRetentionTime = 0;
                            if (tIndexMap[EnumMTFKeys.EXPERIMENT_RETENTION_TIME.ToString()] >= 0) {
                                validFormat &= float.TryParse(
                                    currPepInfo[tIndexMap[EnumMTFKeys.EXPERIMENT_RETENTION_TIME.ToString()]], out kitRetentionTime);
                            } else {
                                validFormat = false;
                            }

                            float estimatedMS1Height = 0;
                            if (tIndexMap[EnumMTFKeys.ESTIMATED_MS1_HEIGHT.ToString()] >= 0) {
                                validFormat &= float.TryParse(
                                    currPepInfo[tIndexMap[EnumMTFKeys.ESTIMATED_MS1_HEIGHT.ToString()]], out estimatedMS1Height);
                            } else {
                                validFormat = false;
                            }

                            float relativeNormalizedQuantity = 0;
                            if (tIndexMap[EnumMTFKeys.RELATIVE_NORMALIZED_QUANTITY.ToString()] >= 0) {
                                validFormat &= float.TryParse(
                                    currPepInfo[tIndexMap[EnumMTFKeys.RELATIVE_NORMALIZED_QUANTITY.ToString()]], out relativeNormalizedQuantity);
                            } else {
                                validFormat = false;
                            }

                            ushort relativeNormalizedRank = 0;
                            if (tIndexMap[EnumMTFKeys.RELATIVE_NORMALIZED_RANK.ToString()] >= 0) {
                                validFormat &= ushort.TryParse(
                                    currPepInfo[tIndexMap[EnumMTFKeys.RELATIVE_NORMALIZED_RANK.ToString()]], out relativeNormalizedRank);
                            }

                            byte precursorCharge = 0;
                            if (tIndexMap[EnumMTFKeys.PRECURSOR_CHARGE.ToString()] >= 0) {
                                validFormat &= byte.TryParse(
                                    currPepInfo[tIndexMap[EnumMTFKeys.PRECURSOR_CHARGE.ToString()]], out precursorCharge);
                            } else {
                                validFormat = false;
                            }

                            double fragmentIsoMonoMz = double.NaN;
                            if (tIndexMap[EnumMTFKeys.KIT_FRAGMENT_ISO_MONO_MZ.ToString()] >= 0) {
                                validFormat &= EnvironmentVariables.Util.TrySafeParse(
                                    currPepInfo[tIndexMap[EnumMTFKeys.KIT_FRAGMENT_ISO_MONO_MZ.ToString()]], false, out fragmentIsoMonoMz);
                            } else {
                                validFormat = false;
                            }

                            // The q value is optional and stays NaN when its column is absent.
                            float qValue = float.NaN;
                            if (tIndexMap[EnumMTFKeys.Q_VALUE.ToString()] >= 0) {
                                validFormat &= EnvironmentVariables.Util.TrySafeParse(
                                    currPepInfo[tIndexMap[EnumMTFKeys.Q_VALUE.ToString()]], true, out qValue);
                            }

                            string rawFileName = null;
                            if (tIndexMap[EnumMTFKeys.RAW_FILE_NAME.ToString()] >= 0) {
                                rawFileName = currPepInfo[tIndexMap[EnumMTFKeys.RAW_FILE_NAME.ToString()]];
                            } else {
                                validFormat = false;
                            }
                            string strippedPeptideSequence = string.Empty;
                            if (tIndexMap[EnumMTFKeys.STRIPPED_PEPTIDE_SEQUENCE.ToString()] >= 0) {
                                strippedPeptideSequence = currPepInfo[tIndexMap[EnumMTFKeys.STRIPPED_PEPTIDE_SEQUENCE.ToString()]];
                            } else {
                                validFormat = false;
                            }
                            string moleculeID = string.Empty;
                            if (tIndexMap[EnumMTFKeys.MOLECULE_ID.ToString()] >= 0) {
                                moleculeID = currPepInfo[tIndexMap[EnumMTFKeys.MOLECULE_ID.ToString()]];
                            }
                            string intPMID = string.Empty;
                            if (tIndexMap[EnumMTFKeys.INTERNAL_PRECURSOR_MODIFIED_PEPTIDE_ID.ToString()] >= 0) {
                                intPMID = currPepInfo[tIndexMap[EnumMTFKeys.INTERNAL_PRECURSOR_MODIFIED_PEPTIDE_ID.ToString()]];
                            }
                            string intMID = string.Empty;
                            if (tIndexMap[EnumMTFKeys.INTERNAL_ISOTOPES_MODIFIED_PEPTIDE_ID.ToString()] >= 0) {
                                intMID = currPepInfo[tIndexMap[EnumMTFKeys.INTERNAL_ISOTOPES_MODIFIED_PEPTIDE_ID.ToString()]];
                            }
                            // Parse failures here do not affect validFormat: TryParse yields 0,
                            // and Math.Max lifts that to 1. For example, "abc", "0" or "70000"
                            // become 1, while "5" stays 5.
                            ushort numSpecHitsSearch = 1;
                            if (tIndexMap[EnumMTFKeys.NUM_SPECTRAL_HITS_SEARCH.ToString()] >= 0) {
                                ushort.TryParse(
                                    currPepInfo[tIndexMap[EnumMTFKeys.NUM_SPECTRAL_HITS_SEARCH.ToString()]], out numSpecHitsSearch);
                            }
                            numSpecHitsSearch = Math.Max((ushort)1, numSpecHitsSearch);
                            string unstrippedPeptideSequence = string.Empty;
                            if (tIndexMap[EnumMTFKeys.UNSTRIPPED_PEPTIDE_SEQUENCE.ToString()] >= 0) {
                                unstrippedPeptideSequence = currPepInfo[tIndexMap[EnumMTFKeys.UNSTRIPPED_PEPTIDE_SEQUENCE.ToString()]];
                            } else {
                                validFormat = false;
                            }
                            string primaryMoleculeId = string.Empty;
                            if (tIndexMap[EnumMTFKeys.PRIMARY_MOLEULE_ID.ToString()] >= 0) {
                                primaryMoleculeId = currPepInfo[tIndexMap[EnumMTFKeys.PRIMARY_MOLEULE_ID.ToString()]];
                            }
                            string canonicalMoleculeID = string.Empty;
                            if (tIndexMap[EnumMTFKeys.CANONICAL_MOLECULE_ID.ToString()] >= 0) {
                                canonicalMoleculeID = currPepInfo[tIndexMap[EnumMTFKeys.CANONICAL_MOLECULE_ID.ToString()]];
                            } else {
                                validFormat = false;
                            }
                            string primaryProteinID = string.Empty;
                            if (tIndexMap[EnumMTFKeys.PRIMARY_PROTEIN_ID.ToString()] >= 0) {
                                primaryProteinID = currPepInfo[tIndexMap[EnumMTFKeys.PRIMARY_PROTEIN_ID.ToString()]];
                            } else {
                                validFormat = false;
                            }

                            // For example, sequence PEPTIDE with charge 2 gives "PEPTIDE.2". The
                            // key is compared with the precursor kept from the previous row, so
                            // only contiguous rows continue the same PSM.
                            string precursorKey = string.Concat(unstrippedPeptideSequence, ".", precursorCharge);

                       
                            // The fragment ion is built before branching, because both the
                            // continuation path and the new-precursor path add it.
                            FragmentIon fiTemp = new FragmentIon(lossType, ionType,
                                    ionNumber, ionCharge);
                            fiTemp.Intensity = fragmentIntensity;
                            
                            if (targetPrecursor != null && precursorKey.Equals(targetPrecursor.PrimaryIsotopeCanonicalMoleculeIDWithCharge)) {
                                // If the row that started this precursor was rejected (no run, or
                                // an aborted run), its continuation rows are dropped as well.
                                if (precursorAccepted) {
                                    short channelIndex = 0;
                                    // If no channel matches this canonical ID, a new channel is
                                    // created with its own PSM. Otherwise the fragment goes to the
                                    // PSM held from the previous row.
                                    targetFragmentGroup = targetPrecursor.findChannel(canonicalMoleculeID, ref channelIndex);
                                    if (targetFragmentGroup == null) {
                                        targetPSM = new MS2Spectra();
                                        targetPSM.Significant = true;
                                        targetPSM.QValue = qValue;
                                        targetPSM.isDecoy = false;
                                        targetPSM.Ms1Quantity = estimatedMS1Height;
                                        targetFragmentGroup = new FragmentGroup(targetPrecursor.PrecursorMeta.getChannelMeta(channelIndex, true));
                                        targetFragmentGroup.Meta.IntMID = string.Intern(intMID);
                                        targetFragmentGroup.Meta.CanonicalMoleculeID = string.Intern(canonicalMoleculeID);
                                        targetFragmentGroup.Meta.MoleculeId = string.Intern(moleculeID);
                                        targetFragmentGroup.Meta.MonoisotopicMz = fragmentIsoMonoMz;

                                        targetFragmentGroup.addPSM(targetPSM);
                                        targetPrecursor.addChannel(targetFragmentGroup);
                                    }
                                    targetPSM.addFragment(fiTemp);
                                    targetFragmentGroup.addFragmentMetric(fiTemp.MetaKey, fragmentRelativeIntensity, true);

                                }

                                // An invalid continuation row sets Abort on the object three
                                // getParent steps above the current PSM.
                                if (!validFormat) {
                                    targetPSM.getParent().getParent().getParent().Abort = true;
                                }
                            } else {
                                LcRun currRun = null;
                                // A known raw name reuses its run. An unknown name that the
                                // experiment does not exclude gets a new run tied to this kit and
                                // registered in both the experiment and runMap. An excluded
                                // unknown name, or a missing raw file column, leaves currRun null,
                                // and the row is rejected.
                                if (rawFileName != null && !runMap.TryGetValue(rawFileName, out currRun) && !eExperiment.isExcludedRun(rawFileName)) {
                                    currRun = new LcRun();
                                    currRun.ExpFilePath = currKit.getUniqueID();
                                    currRun.SearchExperimentName = currKit.getKitName();
                                    currRun.SearchEngineFileName = rawFileName;
                                    currRun.RawFileName = rawFileName;
                                    currRun.Summary = "";
                                    eExperiment.addRun(currRun);
                                    runMap.Add(currRun.RawFileName, currRun);
                                }

                                // An invalid row aborts the whole run it names, and then falls
                                // into the rejected branch below.
                                if (currRun != null && !validFormat) {
                                    currRun.Abort = true;
                                }

                                if (currRun != null && !currRun.Abort) {
                                    // Marking the run visited protects it from the abort applied
                                    // after all kits to runs no row reached.
                                    visitedRuns.Add(rawFileName);

                                    string unstrippedPrecursorSequenceWithCharge =
                                        string.Concat(unstrippedPeptideSequence, ".", precursorCharge);
                                    // The lookup uses the same sequence.charge form as
                                    // precursorKey. Because of this, a precursor whose rows are
                                    // split into separate blocks is found again here rather than
                                    // duplicated.
                                    targetPrecursor = currRun.findPrecursor(unstrippedPrecursorSequenceWithCharge);
                                    if (targetPrecursor == null) {
                                        // A new precursor takes its meta from the experiment, and
                                        // its first channel comes from this row's canonical ID.
                                        // kitIRTList is created only on this path.
                                        PrecursorMetaContainer baseModificationMap = eExperiment.getPrecursorMeta(
                                            unstrippedPeptideSequence, precursorCharge, unstrippedPrecursorSequenceWithCharge);

                                        targetPrecursor = new Precursor(baseModificationMap);
                                        
                                        targetFragmentGroup = new FragmentGroup(targetPrecursor.PrecursorMeta.getChannelMeta(baseModificationMap.getChannelMeta(canonicalMoleculeID), true));
                                        targetPrecursor.kitIRTList = new List<float>();
                                        
                                        targetPrecursor.PrecursorMeta.IntPMID = string.Intern(intPMID);
                                        targetPrecursor.PrecursorMeta.PrimaryMoleculeId = string.Intern(primaryMoleculeId);
                                        targetPrecursor.PrecursorMeta.SearchEngineModifiedSequence = string.Intern(unstrippedPeptideSequence);
                                        targetPrecursor.PrecursorMeta.PrimaryIsotopeCanonicalMoleculeID = string.Intern(unstrippedPeptideSequence);
                                        targetPrecursor.PrecursorMeta.Charge = precursorCharge;
                                        // The weight starts at this block's spectral hit count,
                                        // and each later block for the same precursor adds its
                                        // own. For example, blocks with hits 3 and 2 give 5.
                                        // Continuation rows add nothing.
                                        targetPrecursor.evidenceBasedWeight = numSpecHitsSearch;
                                        targetPrecursor.addChannel(targetFragmentGroup);
                                        currRun.addPrecursor(targetPrecursor);
                                    } else {
                                        
                                        short channelIndex = 0;
                                        targetFragmentGroup = targetPrecursor.findChannel(canonicalMoleculeID, ref channelIndex);
                                        if (targetFragmentGroup == null) {
                                            // An existing precursor without this canonical ID gets
                                            // a new channel built from the channel index that
                                            // findChannel returned.
                                            targetFragmentGroup = new FragmentGroup(targetPrecursor.PrecursorMeta.getChannelMeta(channelIndex, true));

                                            targetPrecursor.addChannel(targetFragmentGroup);
                                        }
                                        
                                        targetPrecursor.evidenceBasedWeight += numSpecHitsSearch;
                                    }
                                    // Channel meta is overwritten with this row's values even when
                                    // the channel already existed.
                                    targetFragmentGroup.Meta.IntMID = string.Intern(intMID);
                                    targetFragmentGroup.Meta.CanonicalMoleculeID = string.Intern(canonicalMoleculeID);
                                    targetFragmentGroup.Meta.MoleculeId = string.Intern(moleculeID);
                                    targetFragmentGroup.Meta.MonoisotopicMz = fragmentIsoMonoMz;
                                    targetFragmentGroup.addFragmentMetric(fiTemp.MetaKey, fragmentRelativeIntensity, true);
                                    // Each block start creates a fresh PSM, so one contiguous
                                    // block of rows for a channel becomes one PSM.
                                    targetPSM = new MS2Spectra();
                                    targetPSM.Significant = true;
                                    targetPSM.QValue = qValue;
                                    targetPSM.isDecoy = false;
                                    targetPSM.Ms1Quantity = estimatedMS1Height;
                                    targetPSM.addFragment(fiTemp);
                                    targetFragmentGroup.addPSM(targetPSM);
                                    targetPrecursor.PrecursorMeta.StrippedSequence = string.Intern(strippedPeptideSequence);
                                    // Rank and quantity are overwritten by the latest block.
                                    // Retention time is appended, so kitIRTList gets one entry per
                                    // block.
                                    targetPrecursor.RelativeNormalizedRank = relativeNormalizedRank;
                                    targetPrecursor.RelativeNormalizedQuantity = relativeNormalizedQuantity;
                                    targetPrecursor.kitIRTList.Add(kitRetentionTime);

                                    // Protein groups are added once per block, from the row's
                                    // primary protein ID column.
                                    targetPrecursor.addProteinGroups(getProteinGroupFromProteinGroupId(eExperiment, primaryProteinID), ProteinGroupType.REDUNDANT);

                                    precursorAccepted = true;
                                } else {
                                    precursorAccepted = false;
                                }

                            }

                        }
                    }
                    

                    // Logged once per kit; the loop then moves on to the next kit, and rows
                    // already merged from this kit stay in place.
                    if (!validFormat) {
                        MessageLogger.getInstance().logLine("Kit " + currKit.getKitName() + " could not be merged because of invalid format",
                            ErrorLevel.FATAL, MessageType.PERMANENT, null, eExperiment.getMessageChannel());
                    }
                }
                if (this.pipelineUserAborted) {
                    MessageLogger.getInstance().logLine("Pipeline aborted by the user!", ErrorLevel.PROGRESS, MessageType.PERMANENT, null, eExperiment.getMessageChannel());
                } else {

                    // The experiment-level results are written only when the merge was not aborted
                    // by the user.
                    eExperiment.MergedKitExportVersion = maxVersion;
                    eExperiment.MergedKitMetaInfo = this.mergedMetaInfo;
                    List<ManagedFASTAFile> fastaFiles = new List<ManagedFASTAFile>();
                    List<DigestOptions> digestOptions = new List<DigestOptions>();
                    // Flattens the FASTA entries into two lists. With more than one distinct
                    // FASTA, each file is listed once per digest option, so the lists stay
                    // parallel. For example, A→[x, y] and B→[z] give files [A, A, B] and options
                    // [x, y, z]. With a single distinct FASTA, it is listed once and all options
                    // follow, so A→[x, y] gives [A] and [x, y].
                    for (int totalIndex = 0; totalIndex < this.uniqueCollapsedFastaFileList.Count; totalIndex++) {
                        CollapsedFastaFile currCollapsedFastaFile = this.uniqueCollapsedFastaFileList[totalIndex];
                        for (int index = 0; index < currCollapsedFastaFile.myDigestOptions.Count; index++) {
                            DigestOptions currDigestOption = currCollapsedFastaFile.myDigestOptions[index];
                            if (this.uniqueCollapsedFastaFileList.Count > 1 || index == 0) {
                                fastaFiles.Add(currCollapsedFastaFile.myFasta);
                            }

                            digestOptions.Add(currDigestOption);
                        }
                    }
                    
                    eExperiment.ManagedFastaFiles = fastaFiles;
                    eExperiment.DigestOptions = digestOptions.ToArray();
                    // Runs that came from the experiment but were never named by a kit row are
                    // aborted here too.
                    foreach (KeyValuePair<string, LcRun> entry in this.runMap) {
                        if (!visitedRuns.Contains(entry.Key)) {
                            entry.Value.Abort = true;
                        }
                    }
                }
            } catch (Exception ex) {
                // Any exception marks the experiment aborted and sets pipelineError. The stack
                // trace goes to the console and the error is logged with the exception attached.
                eExperiment.Abort = true;
                this.pipelineError = true;
                Console.WriteLine(ex.StackTrace);
                MessageLogger.getInstance().logLine("Kit merging failed due to an unknown error", ErrorLevel.PROGRESS, MessageType.PERMANENT, ex, eExperiment.getMessageChannel());
            }

        }

        /// <summary>
        /// Splits the ID first into protein groups, then each group into protein IDs, and builds
        /// one redundant ProteinGroup per group in input order. A protein ID not yet in
        /// SearchEngineProteinDb is added there as a non-decoy protein with empty fields, so later
        /// lookups of the same ID share that Protein object.
        /// </summary>
        public List<ProteinGroup> getProteinGroupFromProteinGroupId(Experiment exp, string proteinGroupId) {
            string[] proteinGroupProteins = proteinGroupId.Split(ParserUtil.PROTEIN_GROUP_SEPARATOR);

            List<ProteinGroup> proteinGroups = new List<ProteinGroup>();
            // iterate through our protein group
            for (int innerIndex = 0; innerIndex < proteinGroupProteins.Length; innerIndex++) {
                String pGroup = proteinGroupProteins[innerIndex];
                string[] proteinPart = pGroup.Split(ParserUtil.PROTEIN_SEPARATOR);
                ProteinGroup proteinGroup = new ProteinGroup(ProteinType.REDUNDANT);
                // iterate through each protein for our protein group
                for (int jnnerIndex = 0; jnnerIndex < proteinPart.Length; jnnerIndex++) {
                    Protein pTemp;
                    // Interning makes repeated protein IDs share one string instance, which is
                    // also used as the database key.
                    String curNewProtKey = string.Intern(proteinPart[jnnerIndex]);
                    if (!exp.SearchEngineProteinDb.TryGetValue(curNewProtKey, out pTemp)) {

                        pTemp = new Protein(curNewProtKey, "", "", false, Protein.EDecoyTypes.NOT_DECOY);
                        exp.SearchEngineProteinDb.Add(curNewProtKey, pTemp);
                    }

                    proteinGroup.addProtein(pTemp);
                }
                proteinGroups.Add(proteinGroup);
            }
            return proteinGroups;
        }

        /// <summary>
        /// Only sets the flag. loadKits notices it at its next row read or next kit, and the flag
        /// is never cleared.
        /// </summary>
        public void abort() {
            pipelineUserAborted = true;
        }

    }

}
