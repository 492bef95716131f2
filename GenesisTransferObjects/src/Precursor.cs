/*
 * Models one precursor as an owned list of FragmentGroup channels plus a PrecursorMetaContainer,
 * which holds most of its values; nearly every property reads or writes through PrecursorMeta, so
 * precursors sharing one meta object see each other's changes. The owner chain runs upward through
 * getParent (an LcRun) and that run's own parent, which supplies the message channel and the
 * experiment-wide meta store. Methods tagged with ReportableFilter, ReportableValue, QcValue and
 * HistogramValue are found by the report and QC layers through attributes, so their names, keys
 * and defaults form an outside contract. Protein-group lookups join per-group strings for one
 * ProteinGroupType, and getCachedPrecursor and addPSMs carry fragment data out to a cache and back
 * by position.
 */
using System;

using System.Collections;

using System.Collections.Generic;

using System.Linq;

using System.Text;

using System.Text.RegularExpressions;


using System.ComponentModel;

using OwnedListLib;

using MessageLoggerNS;

using ReportableInterface;

using ReportManager.ReportAttributes;

using ChartLib.Elements.Histograms;

using EnvironmentVariables;


using GenesisEnvironmentUtil;
using Util = GenesisEnvironmentUtil.Util;


using ProteomicsTools.Parser;

using System.Diagnostics;

using ProteomicsTools.Data.MaterialsKit;

using ProteomicsTools.Data.TransitionMeasurement;

using ProteomicsTools.Molecule;

using QualityControl;

using QualityControl.QCWriter;

using ProteomicsTools.SpeclibCaching;

using ProteomicsTools.TransferObjects.BasicObjects;

using ProteomicsTools.TransferObjects.SearchEngine.Modification;

using PelbeRex.Stats.Normalization.RelativeWithinGroup;



using ProteomicsTransferObjects;



namespace Genesis.TransferObjects {
    /// <summary>
    /// Registers the class with the QC layer and the report layer; both attributes name Precursor
    /// as the parent type and FragmentGroup as the child type, matching what getChildren and the
    /// enumerator return.
    /// </summary>
    [QcClass("QCAssay", typeof(Precursor), typeof(FragmentGroup))]



    [ReportableClass("Precursor Report", "Precursor"



        , typeof(Precursor), typeof(FragmentGroup), 0, "REPORT_ELUTIONGROUP_ICO", true, false, 1)]



    /// <summary>
    /// A precursor can stand for a peptide / protein or even a protein group. Base class for different types of precursors, e.g. peptide, protein, etc. Contains non-mutable IDs used by different objects to link uniquely to the stored elution groups within the stores. Provides sorting of elution groups within stores for fast targeted lookups.
    /// </summary>
    public class Precursor : APeptideFragmentStorageItem, IOwner, IEnumerable<FragmentGroup>, IEnumerable, IComparable<Precursor>, IReportable, IGroup<string, long> {
        /// <summary>
        /// Protein-group type used by contaminantFilter and
        /// NonTerminalModificationPositionsInProtein when no type is passed; it is a mutable
        /// static, so changing it affects every precursor at once.
        /// </summary>
        public static ProteinGroupType defaultProteinGroupType = ProteinGroupType.SearchEngine;
        /// <summary>
        /// Flag indices into the per-instance bitSet byte, one per boolean property (MostAbundant,
        /// MatchedToFastaFilter, Invalid, HasEarlyBroadPeak, HasLateBroadPeak, UseForRegression);
        /// each index 0 to 5 is distinct, so a new flag must take an unused index or it will
        /// overwrite an existing one.
        /// </summary>
        static int BSP_MOSTABUNDANT = 0;
        static int BSP_MATCHEDTOFASTAFILTER = 1;
        static int BSP_INVALID = 2;
        private static int BSP_EARLYBROADPEAK = 3;
        private static int BSP_LATEBROADPEAK = 4;
        private static int BSP_USEFORREGRESSION = 5;
        /// <summary>
        /// Same string as the key in the ReportableFilter attribute on aminoAcidFilter, so callers
        /// can refer to that filter without repeating the literal.
        /// </summary>
        public const String PrecursorAminoAcidFilterKey = "AminoAcidFilter";

        /// <summary>
        /// Same string as the key in the ReportableFilter attribute on channelfilter.
        /// </summary>
        public const String ChannelFilterKey = "ChannelFilter";



        /// <summary>
        /// Orders precursors ascending by relative normalized MS1 quantity, the same ordering as
        /// CompareTo.
        /// </summary>
        public static Comparison<Precursor> NormalizedQuantityComparer = (p1, p2) => {
            return p1.PrecursorMeta.RelativeNormalizedMS1Quantity.CompareTo(p2.PrecursorMeta.RelativeNormalizedMS1Quantity);
        };



        /// <summary>
        /// Orders by the apex channel's MS1 quantity; ApexChannel must already be set on both
        /// precursors or the comparison throws.
        /// </summary>
        public static Comparison<Precursor> MS1QuantityComparer = (p1, p2) => {
            return p1.ApexChannel.MS1Quantity.CompareTo(p2.ApexChannel.MS1Quantity);
        };



        /// <summary>
        /// Ascending order by expected iRT taken from the meta container.
        /// </summary>
        public static Comparison<Precursor> ExpectediRTComparer = (p1, p2) => {
            return p1.ExpectediRT.CompareTo(p2.ExpectediRT);
        };



        /// <summary>
        /// Ascending order by the meta container's PICMIDMZ value.
        /// </summary>
        public static Comparison<Precursor> PICMIDMzComparer = (p1, p2) => {
            return p1.PrecursorMeta.PICMIDMZ.CompareTo(p2.PrecursorMeta.PICMIDMZ);
        };



        public static Comparison<Precursor> CachedBinIndexdBaseComparer = (p1, p2) => {
            return 0;
        };







        public void preApplyFilter(IValidateReportableFilter filters) {



        }







        /// <summary>
        /// Takes the channel from the owning run, so the precursor must already be owned by an
        /// LcRun.
        /// </summary>
        public int getMessageChannel() {

            return getParent().getMessageChannel();

        }







        /// <summary>

        /// Contains all channels for this entity (e.g. all isotopes or only the monoisotopic one).

        /// </summary>



        private OwnedList<Precursor, FragmentGroup> fragmentGroupList;



        public List<float> kitIRTList;



        /// <summary>
        /// Packed storage for the six boolean flags; read and written only through Util.getBSP1Flag
        /// and Util.setBSP1Flag with the BSP_ indices above.
        /// </summary>
        private byte bitSet;



        /// <summary>
        /// Constructor. Builds a Precursor object from its meta information.
        /// </summary>
        /// <param name="precursorMeta">Meta information of the precursor</param>
        public Precursor(PrecursorMetaContainer precursorMeta) {

            // The list is created with this precursor as its owner, which is what lets getParent
            // and removeItem work through the owned-item relationship.
            fragmentGroupList = new OwnedList<Precursor, FragmentGroup>(this, -1);



            // The meta container is kept by reference, not copied, so later writes through this
            // precursor's properties land in the caller's object.
            PrecursorMeta = precursorMeta;

        }



        public Precursor() {

            PrecursorMeta = new PrecursorMetaContainer("");

        }



        /// <summary>
        /// Sorts ascending by relative normalized MS1 quantity; for example, quantities 0.8 and 1.2
        /// give a negative result, putting the 0.8 precursor first.
        /// </summary>
        public int CompareTo(Precursor other) {

            return PrecursorMeta.RelativeNormalizedMS1Quantity.CompareTo(other.PrecursorMeta.RelativeNormalizedMS1Quantity);

        }

        /// <summary>

        /// Number of fragment groups in this precursor.

        /// </summary>



        [Browsable(false)]

        public int Count {

            get {

                return fragmentGroupList.Count;

            }

        }



        /// <summary>
        /// Orders the channels by FragmentGroup.MzComparer, then asks each channel that is not
        /// Invalid to sort its own fragments by normalized quantity; invalid channels keep their
        /// fragment order.
        /// </summary>
        internal void sortByNormalizedQuantity() {

            fragmentGroupList.Sort(FragmentGroup.MzComparer);

            foreach (FragmentGroup fragmentGroup in fragmentGroupList) {

                if (fragmentGroup.Invalid == false) {

                    fragmentGroup.sortFragmentsByNormalizedQuantity();

                }

            }

        }



        /// <summary>
        /// Returns the fragment groups, in list order, as plain objects for the report tree.
        /// </summary>
        public List<object> getChildren(ReportableConsumer consumer) {

            return this.ToList<object>();

        }



        public object getReportableParent() {

            return getParent();

        }



        /// <summary>
        /// Returns a new list holding the same FragmentGroup objects, so adding or removing entries
        /// does not touch the owned list, but changes to the groups do.
        /// </summary>
        public List<FragmentGroup> getFragmentGroups() {

            return fragmentGroupList.ToList();

        }



        /// <summary>
        /// For the tabular report only the top-ranked valid precursor appears
        /// (RelativeNormalizedRank == 1); a rank of 0 or 2 is hidden even when valid. Other
        /// consumers show every valid precursor.
        /// </summary>
        public bool showInReport(ReportableConsumer consumer) {

            if (consumer == ReportableConsumer.TabularReport) {

                return RelativeNormalizedRank == 1 && Invalid == false;

            } else {

                return Invalid == false;

            }

        }



        public bool allowGrouping(ReportableConsumer consumer) {

            return false;

        }





        /// <summary>
        /// Passes when the channel count lies within the inclusive range [min, max]; with the
        /// defaults, a precursor with 0 or 4 channels fails and one with 1 to 3 passes.
        /// </summary>
        [ReportableFilter("Channel Count", "ChannelFilter", SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.EXPORT)]
        public bool channelfilter(int min = 1, int max = 3) {

            return Count >= min && Count <= max;

        }

        /// <summary>
        /// An unknown proteotypicity (null) counts as failing, so only precursors explicitly marked
        /// proteotypic pass.
        /// </summary>
        [ReportableFilter("Proteotypicity", "ProteotypicityFilter", SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.EXPORT)]
        public bool proteotypicityFilter() {

            if (isProteoTypic != null && isProteoTypic.Value == false && MostAbundant) {

                Console.Write("");

            }



            if (isProteoTypic != null) {

                return isProteoTypic.Value;

            }



            return false;

        }



        /// <summary>
        /// Rejects a precursor whose stripped sequence contains any non-empty entry of aminoAcids
        /// as a substring; a null array passes without being recorded.
        /// </summary>
        [ReportableFilter("Amino Acids", "AminoAcidFilter", SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.EXPORT, filterType: FilterType.SelectionBasedFilter)]
        public bool aminoAcidFilter(string[] aminoAcids) {

            if (aminoAcids == null) {

                return true;

            }

            // The first non-null call stores its verdict in PrecursorMeta.passedReportFilter, and
            // later calls return that stored value regardless of the array passed, so a new
            // selection takes effect only after the stored value is reset to null.
            if (PrecursorMeta.passedReportFilter == null) {

                for (int index = 0; index < aminoAcids.Length; index++) {

                    // Example: with aminoAcids {"C", ""} and sequence "PEPCTIDE", the empty entry
                    // is skipped, "C" is found, and false is stored and returned.
                    if (!String.IsNullOrEmpty(aminoAcids[index]) && StrippedSequence.Contains(aminoAcids[index])) {

                        PrecursorMeta.passedReportFilter = false;

                        return false;

                    }

                }

                PrecursorMeta.passedReportFilter = true;

            }

            return (PrecursorMeta.passedReportFilter ?? true);



        }



        /// <summary>
        /// Fails only when the precursor is a contaminant and has no target protein group under
        /// defaultProteinGroupType; a contaminant that also maps to a target group still passes.
        /// </summary>
        public bool contaminantFilter() {

            if (IsContaminant && hasTargetProteinGroup(defaultProteinGroupType) == false) {

                return false;

            } else {

                return true;

            }

        }



        /// <summary>
        /// True when any protein group stored for the given type has IsTarget set; a missing type
        /// or an empty list gives false.
        /// </summary>
        public bool hasTargetProteinGroup(ProteinGroupType type) {

            List<ProteinGroup> pgList;

            if (PrecursorMeta.proteinGroupDictionary.TryGetValue(type, out pgList)) {

                foreach (ProteinGroup pg in pgList) {

                    if (pg.IsTarget) {

                        return true;

                    }

                }

            }

            return false;

        }



        public bool contaminantSelector() {

            return IsContaminant;

        }



        public bool irtFilter() {

            return !IsHRMKitPeptide;

        }



        public bool onlyReferencePeptidesFilter() {

            return IsReferencePeptide;

        }



        public bool onlyiRTPeptidesFilter() {

            return IsHRMKitPeptide; ;

        }



        public bool nonTargetFilter() {

            return IsTarget;

        }



        /// <summary>
        /// Passes when the missed-cleavage count is at most N; with the default N = 0 only fully
        /// cleaved peptides pass.
        /// </summary>
        [ReportableFilter("Missed Cleavage", "missedCleavageFilter", SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.EXPORT)]
        public bool missedCleavageFilter(int N = 0) {

            return MissedCleavages <= N;

        }



        public bool evidenceCountFilter(int N = 1) {

            return EvidenceCount >= N;

        }



        public bool decoyFilter() {

            return !IsDecoy;

        }



        public bool mostAbundantFilter() {

            return MostAbundant;

        }



        /// <summary>
        /// Passes when the rank lies in 1..N; rank 0 always fails, and with N = 2 ranks 1 and 2
        /// pass.
        /// </summary>
        [ReportableFilter("Best N Peptides per Protein Group", "AbundanceRankFilter", SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.EXPORT)]
        public bool AbundanceRankFilter(int N = 1) {

            return RelativeNormalizedRank >= 1 && RelativeNormalizedRank <= N;

        }



        /// <summary>
        /// Passes when the charge is at most N; with the default N = 4 a charge of 5 fails.
        /// </summary>
        [ReportableFilter("Peptide Charge", "PrecursorChargeFilter", SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.EXPORT)]
        public bool chargeFilter(int N = 4) {

            return Charge <= N;

        }



        /// <summary>
        /// Passes when StdeviRT lies within [X, Y]; while StdeviRT still holds its initial NaN both
        /// comparisons are false, so the precursor fails.
        /// </summary>
        public bool stdevFilter(double X = 0.0d, double Y = 5.0d) {

            return X <= (StdeviRT) && StdeviRT <= Y;

        }

        public bool isVisibleInCurrentVersion(int softwareVersion, ReportableConsumer consumer) {

            return true;

        }



        /// <summary>
        /// The tabular report and the default consumer value both group rows by the
        /// charge-qualified molecule ID; every other consumer gets null.
        /// </summary>
        public string getReportableContainerId(ReportableConsumer consumer) {

            if (consumer == ReportableConsumer.TabularReport) {

                return PrimaryIsotopeCanonicalMoleculeIDWithCharge;

            } else if (consumer == default(ReportableConsumer)) {

                return PrimaryIsotopeCanonicalMoleculeIDWithCharge;

            } else {

                return null;

            }

        }

        /// <summary>
        /// Named by the HistogramValue attribute on AbsDeltaiRT to split the histogram into Target
        /// and Decoy classes from IsDecoy.
        /// </summary>
        private string getHistogramClassName() {

            if (IsDecoy == false) {

                return "Target";

            } else {

                return "Decoy";

            }

        }







        #region IEnumerable<EluationGroup> Members



        IEnumerator IEnumerable.GetEnumerator() {

            return GetEnumerator();

        }



        /// <summary>
        /// Walks the owned list in its current order, which sortByNormalizedQuantity and removeItem
        /// can change.
        /// </summary>
        public IEnumerator<FragmentGroup> GetEnumerator() {

            return fragmentGroupList.Cast<FragmentGroup>().GetEnumerator();

        }



        #endregion



        /// <summary>
        /// Appends without checking for an existing channel with the same ID or canonical molecule
        /// ID; the find methods return the first match.
        /// </summary>
        public void addChannel(FragmentGroup channel) {

            fragmentGroupList.Add(channel);

        }



        /// <summary>
        /// Linear search returning the first channel whose meta ChannelId matches, or null.
        /// </summary>
        public FragmentGroup findChannel(int channelId) {

            foreach (FragmentGroup channel in fragmentGroupList) {

                if (channel.Meta.ChannelId == channelId) {

                    return channel;

                }

            }

            return null;

        }



        /// <summary>
        /// Linear search on the channel meta's canonical molecule ID using string equality; null
        /// when nothing matches.
        /// </summary>
        public FragmentGroup findChannelFromCMID(string cmid) {

            foreach (FragmentGroup channel in fragmentGroupList) {

                if (channel.Meta.CanonicalMoleculeID.Equals(cmid)) {

                    return channel;

                }

            }

            return null;

        }



        /// <summary>
        /// A single channel is treated as the generic workflow; any other count, including zero,
        /// maps to the iTRAQ workflow.
        /// </summary>
        public WorkFlow getWorkflow() {

            return Count == 1 ? WorkFlow.Proto_Generic : WorkFlow.Proto_iTRAQ;



        }



        /// <summary>
        /// On a match the found channel's ID is written to channelId; with no match, channelId is
        /// filled from PrecursorMeta.getChannelMeta(cmid) and null is returned, so callers still
        /// get an ID for a channel that has no FragmentGroup here.
        /// </summary>
        public FragmentGroup findChannel(string cmid, ref short channelId) {

            foreach (FragmentGroup channel in fragmentGroupList) {

                if (channel.Meta.CanonicalMoleculeID.Equals(cmid)) {

                    channelId = channel.Meta.ChannelId;

                    return channel;

                }

            }

            channelId = PrecursorMeta.getChannelMeta(cmid);

            return null;

        }



        /// <summary>
        /// The getter returns null when the precursor has no channels instead of indexing; the
        /// setter has no such check and writes straight into the owned list.
        /// </summary>
        [Browsable(false)]

        public FragmentGroup this[int index1] {

            get {

                return this.Any() ? fragmentGroupList[index1] : null;

            }

            set {

                fragmentGroupList[index1] = value;



            }

        }



        /// <summary>
        /// Dictionary.TryGetValue sets the out value to null when the position is missing, so the
        /// new list created here is discarded and null is returned for unmodified positions.
        /// </summary>
        public List<ModificationObject> getModByPosition(int pos) {

            List<ModificationObject> modList = new List<ModificationObject>();

            PrecursorMeta.maxquantVariableModPosDictionary.TryGetValue(pos, out modList);

            return modList;

        }



        public List<String> getSpecificVariableModifications() {

            return PrecursorMeta.mqSpecificVariableModifications;

        }



        /// <summary>
        /// Appends to the list for that position, creating it on first use, so several
        /// modifications can share one position.
        /// </summary>
        public void addVariableModPositionInfo(ModificationObject mod, int position) {

            if (PrecursorMeta.maxquantVariableModPosDictionary.ContainsKey(position)) {

                PrecursorMeta.maxquantVariableModPosDictionary[position].Add(mod);

            } else {

                PrecursorMeta.maxquantVariableModPosDictionary[position] = new List<ModificationObject>() { mod };

            }

        }



        public void addFixedModification(String modKey) {

            PrecursorMeta.mqActiveFixedModification.Add(modKey);



        }



        /// <summary>
        /// Keeps two parallel lists in step: the key list guards against a second entry with the
        /// same key and the type list holds the objects, so both must be changed together.
        /// </summary>
        public void addSiteSpecificNeutralLossType(ModificationNeutralLossType lossType) {

            if (!PrecursorMeta.mqSiteSpecificNeutralLossKeyList.Contains(lossType.Key)) {

                PrecursorMeta.mqSiteSpecificNeutralLossKeyList.Add(lossType.Key);

                PrecursorMeta.mqSiteSpecificNeutrallossTypeList.Add(lossType);

            }



        }



        [Browsable(false)]

        public List<ModificationNeutralLossType> getSiteSpecificNeutralLossType() {

            return PrecursorMeta.mqSiteSpecificNeutrallossTypeList;

        }



        public void addVariableModification(String modKey) {

            PrecursorMeta.mqActiveVariableModifications.Add(modKey);



        }



        /// <summary>
        /// Stores the title lower-cased, so lookups against this list must lower-case too.
        /// </summary>
        public void addSpecificModification(String modificationTitle) {

            PrecursorMeta.mqSpecificVariableModifications.Add(modificationTitle.ToLower());

        }



        /// <summary>
        /// Builds one chemical formula from the site-specific neutral losses and returns its CLPP
        /// ID string; each loss adds its AddChemicalFormula and removes its
        /// SubtractChemicalFormula, skipping whichever is null.
        /// </summary>
        public string getModSpecificNeutralLossTypeClppIdString(bool digDeeper) {

            List<ModificationNeutralLossType> neutralLossList = new List<ModificationNeutralLossType>();

            neutralLossList.AddRange(getSiteSpecificNeutralLossType());

            // With digDeeper, each variable modification is also asked for losses at its residue;
            // the done set blocks repeats among these extra losses only, not against the
            // site-specific list already added.
            if (digDeeper) {

                HashSet<string> done = new HashSet<string>();

                foreach (var item in PrecursorMeta.maxquantVariableModPosDictionary) {

                    foreach (ModificationObject mod in item.Value) {

                        // Dictionary keys are positions into the underscore-padded sequence, so
                        // index 0 is the leading '_' and, for "_PEPTIDE_", position 1 gives "P".
                        List<ModificationNeutralLossType> nlList = mod.getSiteSpecificLossType((this.StrippedSequenceWithTerminals[item.Key]).ToString());

                        foreach (ModificationNeutralLossType nl in nlList) {

                            if (!done.Contains(nl.Key)) {

                                done.Add(nl.Key);

                                neutralLossList.Add(nl);

                            }

                        }

                    }

                }

            }

            ChemicalFormula totalFormula = new ChemicalFormula();

            foreach (ModificationNeutralLossType lossType in neutralLossList) {

                if (lossType.AddChemicalFormula != null) {

                    totalFormula.add(lossType.AddChemicalFormula);

                }

                if (lossType.SubtractChemicalFormula != null) {

                    totalFormula.remove(lossType.SubtractChemicalFormula);

                }

            }

            return totalFormula.CLPPIDString;



        }



        #region Properties

        /// <summary>
        /// True when the key is in either the active variable or the active fixed modification
        /// list.
        /// </summary>
        [Browsable(false)]

        public bool hasModification(String modKey) {



            return PrecursorMeta.mqActiveVariableModifications.Contains(modKey) || PrecursorMeta.mqActiveFixedModification.Contains(modKey);



        }



        [Browsable(false)]

        public String PrimaryIsotopeCanonicalMoleculeID {

            [ReportableValue("Modified Sequence", "ModifiedSequence", SoftwareVersionType.All, ReportFormat.Normal, false, ReportFormat.Normal, enumIndice: (int)EnumMTFKeys.STK)]
            get {

                return PrecursorMeta.PrimaryIsotopeCanonicalMoleculeID;

            }

        }



        [Browsable(false)]

        public String IntPMID {

            get {

                return PrecursorMeta.IntPMID;

            }

        }





        [Browsable(false)]

        public String PrimaryMoleculeId {

            get {



                return PrecursorMeta.PrimaryMoleculeId;

            }

        }



        /// <summary>
        /// Joins the molecule ID and charge with a dot; an ID "X" at charge 2 gives "X.2". It also
        /// serves as the tabular container ID, the Label and the grouping key.
        /// </summary>
        [Browsable(false)]

        public String PrimaryIsotopeCanonicalMoleculeIDWithCharge {

            [ReportableValue("Precursor", "Precursor", SoftwareVersionType.All, ReportFormat.Normal, false, ReportFormat.Normal, enumIndice: (int)EnumMTFKeys.PRE_STR)]
            get {

                return PrimaryIsotopeCanonicalMoleculeID + "." + Charge.ToString();

            }

        }



        [Browsable(false)]

        public String SearchEngineModifiedSequence {

            get {

                return PrecursorMeta.SearchEngineModifiedSequence;

            }

        }



        [Browsable(false)]

        public PrecursorMetaContainer PrecursorMeta {

            get;



            set;



        }



        /// <summary>
        /// Returns null when there are no non-terminal modification sites; otherwise asks each
        /// protein group of defaultProteinGroupType for its site string and joins them with the
        /// protein-group separator, giving an empty string when that type has no groups.
        /// </summary>
        [Browsable(false)]

        public String NonTerminalModificationPositionsInProtein {

            get {

                if (NonTerminalModificationSites == null || NonTerminalModificationSites.Count == 0) {

                    return null;

                }



                String positionString = String.Empty;



                List<ProteinGroup> pgList;



                if (PrecursorMeta.proteinGroupDictionary.TryGetValue(Precursor.defaultProteinGroupType, out pgList)) {

                    foreach (ProteinGroup pg in pgList) {

                        // An empty result from an earlier group leaves positionString empty, so
                        // the next group's string replaces it without a leading separator.
                        if (String.IsNullOrEmpty(positionString)) {

                            positionString = pg.getModificationSites(StrippedSequence, NonTerminalModificationSites);

                        } else {

                            positionString += (ParserUtil.PROTEIN_GROUP_SEPARATOR + pg.getModificationSites(StrippedSequence, NonTerminalModificationSites));

                        }

                    }

                }

                return positionString;



            }

        }



        /// <summary>

        /// Accessor for property <code>charge</code>. This is used as the key for inference of mapping to multi charge state precursors.

        /// </summary>



        public Byte Charge {

            [ReportableValue("Precursor Charge", "PrecursorCharge", SoftwareVersionType.All, ReportFormat.Normal, false, ReportFormat.Normal, enumIndice: (int)EnumMTFKeys.PRC_ID)]
            get {

                return PrecursorMeta.Charge;



            }

        }







        /// <summary>

        /// Adds a site specific probability for a given modification.

        /// </summary>

        /// <param name="modType">Modification name</param>

        /// <param name="siteProbability">Site specific probability</param>





        public void addSiteMod(string modType, string siteProbability) {

            PrecursorMeta.mqSiteModProbability[modType] = siteProbability;

        }



        public Dictionary<object, object> getSiteMod() {

            return PrecursorMeta.mqSiteModProbability;



        }







        /// <summary>
        /// Joins the inference IDs of the IDPicker protein groups with the protein-group separator;
        /// no IDPicker groups gives an empty string, and null comes back only if the loop throws.
        /// </summary>
        public string IdPickerInferenceId {

            [ReportableValue("Protein Groups", "ProteinGroups", SoftwareVersionType.All, ReportFormat.Normal, false, ReportFormat.Normal, enumIndice: (int)EnumMTFKeys.FRG_STR)]
            get {

                string pickedGroups = null;



                try {



                    StringBuilder sb = new StringBuilder();

                    List<ProteinGroup> pgList;



                    if (PrecursorMeta.proteinGroupDictionary.TryGetValue(ProteinGroupType.IDPicker, out pgList)) {



                        for (int i = 0, size = pgList.Count; i < size; i++) {

                            sb.Append(pgList[i].InferenceId);

                            if (i < size - 1) {

                                sb.Append(ParserUtil.PROTEIN_GROUP_SEPARATOR);

                            }

                        }

                    }





                    return sb.ToString();



                } catch (Exception e) {

                }



                return pickedGroups;

            }

        }





        /// <summary>
        /// Joins the organism strings of every protein group of the given type with the separator,
        /// keeping empty entries in place; returns null when the type is missing or every entry is
        /// empty. Example: "A", "" and "B" give "A", separator, "", separator, "B".
        /// </summary>
        public string getOrganismName(ProteinGroupType pgType) {

            try {

                StringBuilder sb = new StringBuilder();

                List<ProteinGroup> pgList;

                bool addSeparator = false;

                if (PrecursorMeta.proteinGroupDictionary.TryGetValue(pgType, out pgList)) {

                    for (int i = 0, size = pgList.Count; i < size; i++) {

                        string orgString = pgList[i].Organisms;

                        if (!String.IsNullOrEmpty(orgString)) {

                            addSeparator = true;

                        }

                        sb.Append(orgString);

                        if (i < size - 1) {

                            sb.Append(ParserUtil.PROTEIN_GROUP_SEPARATOR);

                        }

                    }

                }



                if (addSeparator)

                    return sb.ToString();



                return null;

            } catch (Exception e) {

            }



            return null;

        }





        /// <summary>
        /// Same join as getOrganismName over ProteinNames: empty names keep their slot between
        /// separators, and null comes back when no name is non-empty.
        /// </summary>
        public string getProteinName(ProteinGroupType pgType) {

            try {

                StringBuilder sb = new StringBuilder();

                List<ProteinGroup> pgList;

                bool addSeparator = false;

                if (PrecursorMeta.proteinGroupDictionary.TryGetValue(pgType, out pgList)) {

                    for (int i = 0, size = pgList.Count; i < size; i++) {

                        string proteinString = pgList[i].ProteinNames;

                        if (!String.IsNullOrEmpty(proteinString)) {

                            addSeparator = true;

                        }

                        sb.Append(proteinString);

                        if (i < size - 1) {

                            sb.Append(ParserUtil.PROTEIN_GROUP_SEPARATOR);

                        }

                    }

                }



                if (addSeparator)

                    return sb.ToString();



                return null;

            } catch (Exception e) {

            }



            return null;

        }



        /// <summary>
        /// Same join over UniprotId; returns null when the type is missing, every ID is empty, or
        /// an exception is caught.
        /// </summary>
        public string getUniProtId(ProteinGroupType pgType) {

            string uniprotString = null;

            try {

                StringBuilder sb = new StringBuilder();

                List<ProteinGroup> pgList;

                bool addSeparator = false;



                if (PrecursorMeta.proteinGroupDictionary.TryGetValue(pgType, out pgList)) {



                    for (int i = 0, size = pgList.Count; i < size; i++) {

                        string uniprotId = pgList[i].UniprotId;

                        if (!String.IsNullOrEmpty(uniprotId)) {

                            addSeparator = true;

                        }



                        sb.Append(uniprotId);

                        if (i < size - 1) {

                            sb.Append(ParserUtil.PROTEIN_GROUP_SEPARATOR);

                        }

                    }

                }



                if (addSeparator)

                    return sb.ToString();



                return null;

            } catch (Exception e) {

            }



            return uniprotString;

        }



        /// <summary>
        /// Same join over AccessionNumber; when no number is non-empty the method falls through to
        /// acString, which is still null.
        /// </summary>
        public string getAccessionNumbers(ProteinGroupType pgType) {

            string acString = null;

            try {

                StringBuilder sb = new StringBuilder();

                List<ProteinGroup> pgList;

                bool addSeparator = false;



                if (PrecursorMeta.proteinGroupDictionary.TryGetValue(pgType, out pgList)) {



                    for (int i = 0, size = pgList.Count; i < size; i++) {

                        string acNumbers = pgList[i].AccessionNumber;

                        if (!String.IsNullOrEmpty(acNumbers)) {

                            addSeparator = true;

                        }



                        sb.Append(acNumbers);

                        if (i < size - 1) {

                            sb.Append(ParserUtil.PROTEIN_GROUP_SEPARATOR);

                        }

                    }

                }



                if (addSeparator) {

                    return sb.ToString();

                }

            } catch (Exception e) {

            }

            return acString;

        }



        /// <summary>
        /// Same join over GeneId, with null when no gene ID is non-empty.
        /// </summary>
        public string getGeneId(ProteinGroupType pgType) {

            string geneString = null;

            try {

                StringBuilder sb = new StringBuilder();

                List<ProteinGroup> pgList;

                bool addSeparator = false;



                if (PrecursorMeta.proteinGroupDictionary.TryGetValue(pgType, out pgList)) {



                    for (int i = 0, size = pgList.Count; i < size; i++) {

                        string geneId = pgList[i].GeneId;

                        if (!String.IsNullOrEmpty(geneId)) {

                            addSeparator = true;

                        }

                        sb.Append(geneId);

                        if (i < size - 1) {

                            sb.Append(ParserUtil.PROTEIN_GROUP_SEPARATOR);

                        }

                    }

                }



                if (addSeparator)

                    return sb.ToString();



                return null;

            } catch (Exception e) {

            }



            return geneString;

        }



        /// <summary>
        /// Same join over ProteinFastaHeader, with null when no header is non-empty.
        /// </summary>
        public string getProteinFastaHeader(ProteinGroupType pgType) {

            string headerString = null;



            try {

                StringBuilder sb = new StringBuilder();

                List<ProteinGroup> pgList;

                bool addSeparator = false;



                if (PrecursorMeta.proteinGroupDictionary.TryGetValue(pgType, out pgList)) {



                    for (int i = 0, size = pgList.Count; i < size; i++) {

                        string fastaHeader = pgList[i].ProteinFastaHeader;

                        if (!String.IsNullOrEmpty(fastaHeader)) {

                            addSeparator = true;

                        }

                        sb.Append(fastaHeader);

                        if (i < size - 1) {

                            sb.Append(ParserUtil.PROTEIN_GROUP_SEPARATOR);

                        }

                    }

                }



                if (addSeparator)

                    return sb.ToString();



                return null;

            } catch (Exception e) {

            }



            return headerString;

        }



        /// <summary>
        /// Same join over ProteinGroupDescription, with null when no description is non-empty.
        /// </summary>
        public string getProteinDescription(ProteinGroupType pgType) {

            string description = null;

            try {

                StringBuilder sb = new StringBuilder();

                List<ProteinGroup> pgList;

                bool addSeparator = false;



                if (PrecursorMeta.proteinGroupDictionary.TryGetValue(pgType, out pgList)) {



                    for (int i = 0, size = pgList.Count; i < size; i++) {

                        string geneDescription = pgList[i].ProteinGroupDescription;

                        if (!String.IsNullOrEmpty(geneDescription)) {

                            addSeparator = true;

                        }

                        sb.Append(pgList[i].ProteinGroupDescription);

                        if (i < size - 1) {

                            sb.Append(ParserUtil.PROTEIN_GROUP_SEPARATOR);

                        }

                    }

                }



                if (addSeparator)

                    return sb.ToString();



                return null;

            } catch (Exception e) {

            }



            return description;

        }





        /// <summary>
        /// These IdPicker properties fix the type to IDPicker, and the SE ones below to
        /// SearchEngine, for the join helpers above.
        /// </summary>
        [Browsable(false)]

        public string IdPickerUniprotId {

            get {

                return getUniProtId(ProteinGroupType.IDPicker);

            }

        }



        [Browsable(false)]

        public string IdPickerProteinName {

            get {

                return getProteinName(ProteinGroupType.IDPicker);

            }

        }



        [Browsable(false)]

        public string OrganismName {

            get {

                return getOrganismName(ProteinGroupType.IDPicker);

            }

        }



        [Browsable(false)]

        public string IdPickerAccessionNumbers {

            get {



                return getAccessionNumbers(ProteinGroupType.IDPicker);

            }

        }



        [Browsable(false)]

        public string IdPickerGeneId {

            get {

                return getGeneId(ProteinGroupType.IDPicker);

            }

        }



        [Browsable(false)]

        public string IdPickerProteinDescription {

            get {

                return getProteinDescription(ProteinGroupType.IDPicker);

            }

        }



        [Browsable(false)]

        public string IdPickerProteinHeader {

            get {

                return getProteinFastaHeader(ProteinGroupType.IDPicker);

            }

        }



        [Browsable(false)]

        public string SEUniProtIds {

            get {

                return getUniProtId(ProteinGroupType.SearchEngine);

            }

        }



        [Browsable(false)]

        public string SEAccessionNumbers {

            get {

                return getAccessionNumbers(ProteinGroupType.SearchEngine);



            }

        }



        public String AllMatchingProteins {

            [ReportableValue("Proteins", "Proteins", SoftwareVersionType.All, ReportFormat.Normal, false, ReportFormat.Normal, enumIndice: (int)EnumMTFKeys.PROT)]
            get {

                return PrecursorMeta.AllMatchingProteins;



            }

            set {

                PrecursorMeta.AllMatchingProteins = value;



            }

        }



        [Browsable(false)]

        public string SEGeneIds {

            get {

                return getGeneId(ProteinGroupType.SearchEngine);

            }

        }



        /// <summary>
        /// Unlike the other SE properties, this reads a stored description from the meta container
        /// instead of joining the protein groups.
        /// </summary>
        [Browsable(false)]

        public string SEProteinDescription {

            get {

                return PrecursorMeta.SEAnnotatedProteinDescription;

            }

        }



        [Browsable(false)]

        public string SEProteinFastaHeader {

            get {

                return getProteinFastaHeader(ProteinGroupType.SearchEngine);

            }

        }



        public Byte MissedCleavages {

            get {

                return PrecursorMeta.MissedCleavages;

            }

        }



        public bool? isProteoTypic {

            get {

                return PrecursorMeta.isProteoTypic;

            }

        }



        /// <summary>

        /// Returns the parent of this store, i.e. the pseudo run.

        /// </summary>

        /// <returns>Pseudo run to which the eluation groups in this store belong to.</returns>



        public LcRun getParent() {

            return (LcRun)getOwner();

        }



        /// <summary>
        /// Same value as Count; both read the owned list.
        /// </summary>
        public int ChannelCount {

            get {

                return fragmentGroupList.Count;

            }

        }



        public ushort EvidenceCount {

            get {

                return PrecursorMeta.EvidenceCount;



            }

            set {

                PrecursorMeta.EvidenceCount = value;



            }

        }





        /// <summary>
        /// Each flag property reads and writes its own index in bitSet, so flags are independent
        /// and all start false.
        /// </summary>
        [Browsable(false)]

        public bool UseForRegression {

            get {

                return Util.getBSP1Flag(BSP_USEFORREGRESSION, bitSet);





            }

            set {

                Util.setBSP1Flag(value, BSP_USEFORREGRESSION, ref bitSet);

            }



        }





        [Browsable(false)]

        public override bool Invalid {

            get {

                return Util.getBSP1Flag(BSP_INVALID, bitSet);



            }

            set {

                Util.setBSP1Flag(value, BSP_INVALID, ref bitSet);



            }

        }



        public bool HasEarlyBroadPeak {

            get {

                return Util.getBSP1Flag(BSP_EARLYBROADPEAK, bitSet);



            }

            set {

                Util.setBSP1Flag(value, BSP_EARLYBROADPEAK, ref bitSet);



            }

        }



        public bool HasLateBroadPeak {

            get {

                return Util.getBSP1Flag(BSP_LATEBROADPEAK, bitSet);



            }

            set {

                Util.setBSP1Flag(value, BSP_LATEBROADPEAK, ref bitSet);



            }

        }





        [Browsable(false)]

        public bool MostAbundant {

            get {

                return Util.getBSP1Flag(BSP_MOSTABUNDANT, bitSet);



            }

            set {

                Util.setBSP1Flag(value, BSP_MOSTABUNDANT, ref bitSet);



            }

        }



        [Browsable(false)]

        public bool MatchedToFastaFilter {

            [ReportableFilter("FASTA Matched", "MatchedToFastaFilter", SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.EXPORT)]
            get {

                return Util.getBSP1Flag(BSP_MATCHEDTOFASTAFILTER, bitSet);



            }

            set {

                Util.setBSP1Flag(value, BSP_MATCHEDTOFASTAFILTER, ref bitSet);



            }

        }



        /// <summary>
        /// Taken from the first channel only; with no channels the precursor counts as a target.
        /// </summary>
        [Browsable(false)]

        public bool IsDecoy {

            get {

                return this.fragmentGroupList != null && fragmentGroupList.Count > 0 && fragmentGroupList[0].isDecoy;

            }

        }



        /// <summary>
        /// True as soon as any channel is significant; no channels gives false.
        /// </summary>
        [Browsable(false)]

        public bool IsSignificant {

            get {

                foreach (FragmentGroup channel in fragmentGroupList) {

                    if (channel.IsSignificant) {

                        return true;

                    }

                }

                return false;

            }

        }



        [Browsable(false)]

        public bool IsReferencePeptide {

            get {

                return PrecursorMeta.IsReferencePeptide;

            }

        }



        [Browsable(false)]

        public bool IsHRMKitPeptide {

            get {

                return PrecursorMeta.IsHRMKitPeptide;

            }

        }



        public bool IsContaminant {

            get {

                return PrecursorMeta.IsContaminant;

            }

        }

        public bool IsTarget {

            get {

                return PrecursorMeta.IsTarget;

            }

        }

        /// <summary>
        /// NaN marks a retention length that has not been assigned.
        /// </summary>
        private float retentionLength = Single.NaN;

        [Browsable(false)]

        public float RetentionLength {

            [QcValue(57, QcValueType.Local, false, "Peptide Retention Length (end-start)")]

            get {

                return retentionLength;



            }

            set {

                retentionLength = value;

            }

        }



        /// <summary>
        /// Must be set before MS1QuantityComparer is used; MS1ApexRT reports NaN while it is null.
        /// </summary>
        [Browsable(false)]

        public FragmentGroup ApexChannel {

            get;

            set;

        }



        public double MS1ApexRT {

            get {

                if (ApexChannel != null) {

                    return ApexChannel.MS1ApexRT;

                }

                return Double.NaN;

            }

        }



        [Browsable(false)]

        public float ExpectediRT {

            get {

                return PrecursorMeta.ExpectediRT;

            }

            set {

                PrecursorMeta.ExpectediRT = value;

            }

        }



        /// <summary>
        /// NaN until a value is assigned, which keeps AbsDeltaiRT at NaN until then.
        /// </summary>
        private float observediRT = Single.NaN;

        public float ObservediRT {

            [QcValue(3, QcValueType.Local, false, "Observed iRT")]

            get {

                return observediRT;

            }

            set {

                observediRT = value;

            }

        }



        /// <summary>
        /// Walks two owner levels and returns -1 when either is missing, unlike getMessageChannel,
        /// which needs the parent to be present.
        /// </summary>
        public int getChannel() {

            if (getParent() != null && getParent().getParent() != null) {

                return getParent().getParent().getMessageChannel();

            } else {

                return -1;

            }

        }



        /// <summary>
        /// Absolute gap between expected and observed iRT; expected 40.0 and observed 42.5 give
        /// 2.5.
        /// </summary>
        public double AbsDeltaiRT {

            [QcValue(5, QcValueType.Local, false, "Abs difference between empirical and predicted iRT")]

            [HistogramValue("", "DeltaiRT", "getHistogramClassName", 5)]

            get {

                return Math.Abs(ExpectediRT - observediRT);

            }

        }



        /// <summary>
        /// Reads and writes NormalizediRT in the meta container despite the property's name.
        /// </summary>
        public float MedianiRTEmpirical {

            get {

                return PrecursorMeta.NormalizediRT;

            }

            set {

                PrecursorMeta.NormalizediRT = value;

            }



        }



        public float MedianRTEmpirical {

            get {

                return PrecursorMeta.MedianRTEmpirical;

            }

            set {

                PrecursorMeta.MedianRTEmpirical = value;

            }

        }



        public float MedianSsrCalcRT {

            get {

                return PrecursorMeta.MedianSSRCalcRT;

            }

            set {

                PrecursorMeta.MedianSSRCalcRT = value;

            }

        }



        public float MedianRetentionLength {

            get {

                return PrecursorMeta.MedianRetentionLength;

            }

            set {

                PrecursorMeta.MedianRetentionLength = value;

            }

        }



        public float MaxRetentionLength {

            get {

                return PrecursorMeta.MaxRetentionLength;

            }



            set {

                PrecursorMeta.MaxRetentionLength = value;

            }

        }



        /// <summary>
        /// NaN by default, which makes stdevFilter fail until a value is assigned.
        /// </summary>
        private float stdeviRT = Single.NaN;

        public float StdeviRT {

            get {

                return stdeviRT;

            }

            set {

                stdeviRT = value;

            }

        }



        public float RelativeNormalizedQuantity {

            get {

                return PrecursorMeta.RelativeNormalizedMS1Quantity;

            }

            set {

                PrecursorMeta.RelativeNormalizedMS1Quantity = value;

            }

        }



        public UInt16 RelativeNormalizedRank {

            get {

                return PrecursorMeta.RelativeNormalizedRank;

            }

            set {

                PrecursorMeta.RelativeNormalizedRank = value;

            }

        }



        /// <summary>
        /// Pads the sequence with underscores unless the regex finds two underscores somewhere in
        /// it; "PEPTIDE" becomes "_PEPTIDE_", and a sequence already in that form is returned as
        /// is.
        /// </summary>
        [Browsable(false)]

        public string StrippedSequenceWithTerminals {

            get {

                if (!Regex.IsMatch(StrippedSequence, "_.*_")) {

                    return "_" + StrippedSequence + "_";

                }

                return StrippedSequence;

            }

        }



        [Browsable(false)]

        public string StrippedSequence {

            // String.Intern makes equal sequences share one instance, which keeps many precursors
            // with the same sequence from holding duplicate strings.
            [ReportableValue("Stripped Sequence", "StrippedSequence", SoftwareVersionType.All, ReportFormat.Normal, false, ReportFormat.Normal, enumIndice: (int)EnumMTFKeys.GEN)]
            get {

                return String.Intern(PrecursorMeta.StrippedSequence);

            }



        }



        public ushort evidenceBasedWeight = 1;



        /// <summary>
        /// After removal the remaining channels are sorted with FragmentGroup's default comparison,
        /// so any earlier custom order such as the m/z order from sortByNormalizedQuantity is
        /// replaced.
        /// </summary>
        public void removeItem(AOwnedItem item) {

            fragmentGroupList.Remove((FragmentGroup)item);

            fragmentGroupList.Sort();

        }



        public override string ToString() {

            return PrimaryIsotopeCanonicalMoleculeID;

        }



        /// <summary>
        /// Clears each channel first, then the retention-time info held in the meta container, then
        /// the channel list, and finally the grandparent's experiment-wide precursor meta; it needs
        /// both owner levels present or the last step throws.
        /// </summary>
        internal void clearAll() {

            foreach (FragmentGroup frag in this) {

                frag.clearAll();

            }

            RtInfo = null;

            fragmentGroupList.Clear();

            getParent().getParent().experimentWidePrecursorMeta.Clear();

        }



        [Browsable(false)]

        public String SEAnnotatedLeadingProteinIds {

            get {

                return PrecursorMeta.SEAnnotatedLeadingProteinIds;

            }

        }



        [Browsable(false)]

        public String MQEvidenceFileBasedProteinId {

            get {

                return PrecursorMeta.MQEvidenceFileBasedProteinId;

            }

        }



        [Browsable(false)]

        public String SEAnnotatedAllProteinIds {

            get {

                return PrecursorMeta.SEAnnotatedAllProteinIds;

            }

        }



        [Browsable(false)]

        public string SEAnnotatedPGenes {

            get {

                return PrecursorMeta.SEAnnotatedPGenes;

            }

        }





        /// <summary>
        /// Returns the stored list itself, so changes to it change the meta container; for a
        /// missing type a fresh empty list is returned and not stored.
        /// </summary>
        public List<ProteinGroup> getProteinGroupList(ProteinGroupType type) {

            if (PrecursorMeta.proteinGroupDictionary.ContainsKey(type)) {

                return PrecursorMeta.proteinGroupDictionary[type];

            }

            return new List<ProteinGroup>();



        }



        /// <summary>
        /// Creates and registers the list for the type on first use, then appends; duplicates are
        /// not filtered.
        /// </summary>
        public void addProteinGroups(List<ProteinGroup> pgList, ProteinGroupType type) {

            List<ProteinGroup> currentPgList;

            if (!PrecursorMeta.proteinGroupDictionary.TryGetValue(type, out currentPgList)) {

                currentPgList = new List<ProteinGroup>();

                PrecursorMeta.proteinGroupDictionary.Add(type, currentPgList);

            }

            currentPgList.AddRange(pgList);

        }



        /// <summary>
        /// Single-group form of addProteinGroups with the same create-on-first-use rule.
        /// </summary>
        public void addProteinGroup(ProteinGroup pg, ProteinGroupType type) {

            List<ProteinGroup> currentPgList;

            if (!PrecursorMeta.proteinGroupDictionary.TryGetValue(type, out currentPgList)) {

                currentPgList = new List<ProteinGroup>();

                PrecursorMeta.proteinGroupDictionary.Add(type, currentPgList);

            }

            currentPgList.Add(pg);

        }



        public float SSRCalcRt {

            get {

                return PrecursorMeta.SSRCalcRt;

            }

        }



        public float SSRCalciRT {

            get {

                return PrecursorMeta.SSRCalciRT;

            }

        }



        #endregion



        /// <summary>
        /// Always returns null; this precursor supplies no extra meta information.
        /// </summary>
        public Dictionary<String, String> getMetaInfo() {

            return null;

        }



        [Browsable(false)]

        public RetentionTimePeptide RtInfo {

            get {

                return PrecursorMeta.RtInfo;

            }

            set {

                PrecursorMeta.RtInfo = value;



            }

        }





        /// <summary>
        /// Counts the basic residues K, R and H; "PEPKTIDER" gives 2, and lower-case letters are
        /// not counted.
        /// </summary>
        public int NumBasicResidues {

            get {

                int numbasic = 0;

                foreach (var c in StrippedSequence) {

                    switch (c) {

                        case 'K':

                        case 'R':

                        case 'H':

                            numbasic++;

                            break;

                    }

                }

                return numbasic;

            }

        }



        [Browsable(false)]

        public List<int> NonTerminalModificationSites {

            get {

                return PrecursorMeta.NonTerminalModificationSites;

            }

        }



        /// <summary>
        /// Backing field returned and assigned by PeakCapacity.
        /// </summary>
        float cg;

        [Browsable(false)]

        public float PeakCapacity {

            [QcValue(61, QcValueType.Local, false, "PeakCapacity")]

            get {

                return cg;

            }

            set {

                cg = value;

            }



        }



        [Browsable(false)]

        public String Label {

            get {

                return PrimaryIsotopeCanonicalMoleculeIDWithCharge;

            }

        }





        /// <summary>
        /// The key does not depend on longKey; it is always the charge-qualified molecule ID.
        /// </summary>
        public string getEntityGroupingKey(bool longKey = true) {

            return PrimaryIsotopeCanonicalMoleculeIDWithCharge;

        }



        /// <summary>
        /// Groups by the owning run's ID, so the precursor must have a parent.
        /// </summary>
        public long getEntityParentGroupingKey(bool longKey = true) {

            return getParent().ID;

        }



        /// <summary>
        /// Sums NormalizedByRunMedianQuantity over all channels; no channels gives NaN, and a NaN
        /// in any channel carries into the total. The first value is assigned rather than added so
        /// that the NaN start value does not spread: 2.0 and 3.0 give 5.0. The arguments are not
        /// used.
        /// </summary>
        public double getEntityObservedQuantity(string valueType, bool recalculate) {



            double entityObservedQuantity = Double.NaN;
            bool firstGroup = true;

            foreach (var fragmentGroup in fragmentGroupList) {

                if (!firstGroup) {

                    entityObservedQuantity += fragmentGroup.NormalizedByRunMedianQuantity;

                } else {

                    entityObservedQuantity = fragmentGroup.NormalizedByRunMedianQuantity;
                    firstGroup = false;

                }

            }

            return entityObservedQuantity;



        }

        public double getEntityPredictedQuantity(string valueType = null) {

            throw new NotSupportedException();

        }



        public override Int64 getID() {

            return ID;

        }



        /// <summary>
        /// Clears cached data on every spectrum of every channel; the channels themselves stay in
        /// the list.
        /// </summary>
        public override void clearStorageItem() {

            foreach (var fragmentGroup in this) {

                foreach (var spectrum in fragmentGroup) {

                    spectrum.clearStorageItem();

                }

            }

        }



        /// <summary>
        /// Builds one cached group per channel, in enumeration order, holding each spectrum as a
        /// PSM; addPSMs later relies on that same order. If an exception occurs it is logged on the
        /// grandparent's channel and the partly filled cache is returned.
        /// </summary>
        public override CachedPrecursor getCachedPrecursor() {

            CachedPrecursor cachedPrecursor = new CachedPrecursor();

            try {

                foreach (var fragmentGroup in this) {

                    var cachedFragmentGroup = new CachedFragmentGroup();

                    foreach (var spectrum in fragmentGroup) {

                        cachedFragmentGroup.addPSM(spectrum);

                    }

                    cachedPrecursor.addFragmentGroup(cachedFragmentGroup);

                }

                return cachedPrecursor;

            } catch (Exception e) {

                MessageLogger.getInstance().logLine(e.StackTrace, ErrorLevel.EXCEPTION, MessageType.INTERNAL, e, getParent().getParent().getMessageChannel());

                return cachedPrecursor;



            }

        }



        /// <summary>
        /// Restores fragments by position: group i and PSM j of the cache go to channel i and
        /// spectrum j here, so channel and spectrum order must match the order used when the cache
        /// was built, or fragments land on the wrong spectra.
        /// </summary>
        public override void addPSMs(CachedPrecursor cachedPrecursor) {

            var actualFragmentIonsList = cachedPrecursor.getFragmentIonsForAllPSMsInAllFragmentGroups();

            for (int fragmentGroupIndex = 0; fragmentGroupIndex < actualFragmentIonsList.Count; fragmentGroupIndex++) {

                var actualPsmListList = actualFragmentIonsList[fragmentGroupIndex];

                for (int psmIndex = 0; psmIndex < actualPsmListList.Count; psmIndex++) {

                    var actualFragmentIonList = actualPsmListList[psmIndex].Cast<FragmentIon>().ToList();

                    this[fragmentGroupIndex][psmIndex].addFragments(actualFragmentIonList);

                }

            }

        }



        /// <summary>
        /// Compares against FragmentGroup.CanonicalMoleculeID, while findChannelFromCMID reads the
        /// ID from the channel's Meta.
        /// </summary>
        public bool containsFragmentGroup(string cmid) {

            foreach (FragmentGroup fragmentGroup in this) {

                if (fragmentGroup.CanonicalMoleculeID.Equals(cmid)) {

                    return true;

                }

            }

            return false;

        }

    }

}
