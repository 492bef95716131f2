/*
 * Holds two import-related types. SummaryInfo is a plain accumulator: one fragment counter plus
 * sets of distinct protein group, peptide, modified peptide, precursor and protein identifiers.
 * LibraryImportColumnInfo is a synonym table that links each EnumMTFKeys member to the column
 * headers that may carry it in an imported table. It hands that table to its base class as two
 * parallel arrays, keywords and synonymes.
 */
using DataImportGridNS;
using GlycoproteomicsTools.Cecil.Genesis.Interfaces;
using ProteomicsTransferObjects.PROXI.HUPOMIV16;
using ProteomicsTransferObjects.PROXI.HUPOMIV16.Extensions;
using ProteomicsTools.Data.TransitionMeasurement;
using ProteomicsTransferObjects.Interfaces;
using System.Collections.Generic;
using System.Linq;


namespace KitFilePackageManagement {
    public class SummaryInfo {
        /// <summary>
        /// This is a bare number. The sets below hold each distinct string only once, so a set's
        /// Count is a distinct total.
        /// </summary>
        public int fragmentCount;
        public HashSet<string> proteinGroups = new HashSet<string>();
        public HashSet<string> peptides = new HashSet<string>();
        public HashSet<string> modifiedPeptides = new HashSet<string>();
        public HashSet<string> precursor = new HashSet<string>();
        public HashSet<string> proteinIds = new HashSet<string>();
    }

    /// <summary>
    /// Column-header synonym table for kit import. It passes STORAGE_FILE and the user-label flag
    /// through to its base class.
    /// </summary>
    public class LibraryImportColumnInfo : ABasicSynonymeHandlerWithStorage {
        /// <summary>
        /// This is static and read when the base constructor is called, so it has to be assigned
        /// before an instance is created.
        /// </summary>
        public static string STORAGE_FILE;

        public LibraryImportColumnInfo(bool loadUserLabels = true) : base(STORAGE_FILE, loadUserLabels) { }

        /// <summary>
        /// Collects the labels in a dictionary first, so repeated add calls for one key merge into
        /// a single list. It then flattens the dictionary into keywords and synonymes.
        /// </summary>
        protected override void initializeKeywordsAndSynonymes() {
            Dictionary<EnumMTFKeys, List<string>> labelList = new Dictionary<EnumMTFKeys, List<string>>();
            add(labelList, EnumMTFKeys.RAW_FILE_NAME, new string[] { "R.RawFile" });
            add(labelList, EnumMTFKeys.PG_QVALUE, new string[] { "PG.Qvalue" });
            add(labelList, EnumMTFKeys.PG_NORMALIZED_RETENTIONTIME, new string[] { "PG.MedianiRTEmpirical", "iRT" });
            add(labelList, EnumMTFKeys.PG_EVIDENCECOUNT, new string[] { "PG.EvidenceCount" });
            // Several synonyms per key let different headers resolve to the same key. For example,
            // a column titled PG.ProteinId and one titled PG.Protein both belong to PROTEIN_ID.
            add(labelList, EnumMTFKeys.PROTEIN_ID, new string[] { "PG.BGSInferenceId", "PG.BGSProteinId", "PG.ProteinId", "PG.Protein" });
            add(labelList, EnumMTFKeys.PROTEIN_NAME, new string[] { "PG.BGSProteinName", "PG.ProteinName", "protein_name", "protein_label" });
            add(labelList, EnumMTFKeys.PROTEIN_GENE,new string[] { "PG.BGSGene", "PG.BGSGenes", "PG.BGSGeneID", "PG.BGSGeneIDs", "PG.Gene", "PG.Genes", "PG.GeneID", "PG.GeneIDs" ,"gene_id","geneId","gene"});
            // This second call for PROTEIN_NAME appends to the list built above. The result has
            // eight entries, with PG.BGSProteinName, PG.ProteinName and protein_label each listed
            // twice. PG.ProteinDescription is also listed under PROTEIN_DESCRIPTION below.
            add(labelList, EnumMTFKeys.PROTEIN_NAME, new string[] { "PG.BGSProteinName", "PG.ProteinName","protein_label", "PG.ProteinDescription" });
            add(labelList, EnumMTFKeys.PROTEIN_HEADER, new string[] { "PG.BGSProteinHeader"});
            add(labelList, EnumMTFKeys.PROTEIN_DESCRIPTION, new string[] { "PG.BGSProteinDescription", "PG.ProteinDescription" });
            add(labelList, EnumMTFKeys.PROTEIN_DECOY_TAG, new string[] { "decoy" });
            add(labelList, EnumMTFKeys.PROTEIN_DECOYCLASSIFIER, new string[] { "decoy_algorithm" });


            add(labelList, EnumMTFKeys.PEPTIDE_LPPID, new string[] { "PICMID", "PG.PICMID" });
            add(labelList, EnumMTFKeys.PEPTIDE_STRIPPEDSEQUENCE, new string[] { "StrippedSequence", "stripped_sequence", "PG.StrippedSequence", "peptide_sequence" });
            add(labelList, EnumMTFKeys.PEPTIDE_WORKFLOWTYPE, new string[] { "workflow" });

            add(labelList, EnumMTFKeys.PROTEIN_DATABASE_ID, new string[] { "PG.BGSUniProtId", "PG.UniProtId" });
            add(labelList, EnumMTFKeys.PRECURSOR_PRECURSORMZ, new string[] { "PrecursorMz", "PG.Mz", "FG.MonoisotopicMz" });
            add(labelList, EnumMTFKeys.PRECURSOR_AREAUNDERCURVE, new string[] { "PG.MS1Intensity" });
            add(labelList, EnumMTFKeys.PRECURSOR_AREAUNDERCURVE_NORMALIZED, new string[] { "PG.NormMS1Intensity" });
            add(labelList, EnumMTFKeys.PRECURSOR_LPPID, new string[] { "clppid", "CMID", "PG.CMID", "FG.CMID" });
            add(labelList, EnumMTFKeys.PRECURSOR_LABEL, new string[] { "label" });
            add(labelList, EnumMTFKeys.PRECURSOR_CHARGE, new string[] { "prec_z", "PG.Charge" });
            add(labelList, EnumMTFKeys.PRECURSOR_PIMID, new string[] { "PG.IntPIMID", "PG.IntPMID" });
            add(labelList, EnumMTFKeys.PRECURSOR_MID, new string[] { "PG.IntMID" });
            add(labelList, EnumMTFKeys.PRECURSOR_XIC_LPPID, new string[] { "PG.PIMID", "PG.PMID" });

            add(labelList, EnumMTFKeys.PEPTIDE_PIMID, new string[] { "lppid", "ModifiedSequence", "PG.MoleculeId", "PG.MID", "PG.PMID" });

            add(labelList, EnumMTFKeys.FRAGMENTATION_FRGMZ, new string[] { "FragmentMz", "FI.TheoreticalMz" });
            add(labelList, EnumMTFKeys.FRAGMENTATION_FRG_ANNOTATION, new string[] { "transition_id", "transition id" });
            add(labelList, EnumMTFKeys.FRAGMENTATION_RELATIVEINTENSITY, new string[] { "relative_intensity", "FI.NormRelativeIntensity", "RelativeFragmentIntensity" });

            add(labelList, EnumMTFKeys.FRAGMENTATION_FRG_Z, new string[] { "frg_z", "FI.FrgZ", "FragmentCharge" });
            add(labelList, EnumMTFKeys.FRAGMENTATION_FRG_TYPE, new string[] { "frg_type", "FragmentType", "FI.FrgType" });
            add(labelList, EnumMTFKeys.FRAGMENTATION_FRG_NR, new string[] { "frg_nr", "FragmentNumber", "FI.FrgNum" });
            add(labelList, EnumMTFKeys.FRAGMENTATION_FRG_MS2_TYPE, new string[] { "FI.FrgLossType" });

            // A header named ExcludeFromAssay is filed under the USE_FOR_ASSAY key.
            add(labelList, EnumMTFKeys.USE_FOR_ASSAY, new string[] { "ExcludeFromAssay" });

            // Keys given empty arrays still get a keyword slot, with a zero-length synonym list.
            add(labelList, EnumMTFKeys.PICKED_FRG_INTENSITY, new string[] { });
            add(labelList, EnumMTFKeys.PICKED_DELTA_MZ_TO_QUALITY_VALUE_LIST, new string[] { });

            // Both arrays are sized from the number of distinct keys, not from the number of add
            // calls, so the twice-added PROTEIN_NAME takes one slot.
            keywords = new string[labelList.Count];
            synonymes = new string[keywords.Length][];
            int i = 0;
            foreach (var v in labelList) {
                // Concatenating with an empty string turns the enum value into its member name,
                // for example PROTEIN_ID.
                keywords[i] = "" + v.Key;
                // Both arrays share the index i, so synonymes[i] always holds the labels for
                // keywords[i].
                synonymes[i] = v.Value.ToArray<string>();
                i++;
            }
        }

        public override string getShortDisplayDescription() {
            return "Kit Import";
        }

        /// <summary>
        /// Returns a new table of this same type, so base-class code can create copies with or
        /// without user labels.
        /// </summary>
        public override ABasicSynonymeHandlerWithStorage getNewInstance(bool loadWithUserLabels) {
            return new LibraryImportColumnInfo(loadWithUserLabels);
        }

        /// <summary>
        /// Appends to any list that already exists for the key instead of replacing it, which is
        /// how the two PROTEIN_NAME calls merge.
        /// </summary>
        private void add(Dictionary<EnumMTFKeys, List<string>> labelList, EnumMTFKeys key, string[] synonymes) {
            if (!labelList.ContainsKey(key)) labelList[key] = new List<string>();
            labelList[key].AddRange(synonymes);
        }
    }
}
