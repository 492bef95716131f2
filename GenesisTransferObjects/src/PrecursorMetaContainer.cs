/*
 * Keeps the metadata of one precursor: boolean flags packed into two bytes, protein group and
 * modification lookup tables, a dictionary of fragment group entries keyed by channel id, and
 * plain scalar properties. The flag properties read and write single bits through Util.getBSP1Flag
 * and Util.setBSP1Flag. Two nullable flags use a second "is set" bit so that null can be told
 * apart from false. Fragment group entries are added by id or found by matching
 * CanonicalMoleculeID, and a failed lookup can create a new entry at one above the highest
 * ChannelId found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GenesisEnvironmentUtil;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;

namespace Genesis.TransferObjects
{
    /// <summary>
    /// Public class holding meta information of a precursor
    /// </summary>
    public class PrecursorMetaContainer

    {
        #region BitSetFlags
        /// <summary>
        /// Bit positions 0 to 7 within bitSetForValues1; each flag property passes one of these to
        /// the Util helpers.
        /// </summary>
        private static int BSP_ISTARGET = 0; 
        private static int BSP_ISCONTAMINANT = 1;
        private static int BSP_ISPROTEOTYPIC = 2;
        private static int BSP_HASMODIFICATIONINFORMATION = 3;
        private static int BSP_ISHRMKITPEPTIDE = 4;
        private static int BSP_ISREFERENCEPEPTIDE = 5;
        private static int BSP_ISPROTEOTYPICSET = 6;
        private static int BSP_PASSEDREPORTFILTER = 7;
        /// <summary>
        /// This position and the next one apply to bitSetForValues2, so they reuse the numbers 0
        /// and 1 without clashing with the flags of the first byte.
        /// </summary>
        private static int BSP_ISREPORTFILTERSET = 0; // these refer to 2nd byte
        private static int BSP_ISINVALID = 1;
        #endregion

        /// <summary>
        /// BitSet on 8 bits referencing to bool flags which may be controlled and accessed by the respective interfaces
        /// meaning of bits may change upon different use cases
        /// </summary>
        private byte bitSetForValues1;
        /// <summary>
        /// Holds the report-filter "is set" marker (bit 0) and the invalid flag (bit 1), because
        /// all eight bits of the first byte are already taken.
        /// </summary>
        private byte bitSetForValues2;
        /// <summary>
        /// Stores the unique protein group level identifier for protein groups
        /// </summary>
        public Dictionary<ProteinGroupType, List<ProteinGroup>> proteinGroupDictionary = new Dictionary<ProteinGroupType, List<ProteinGroup>>();

        /// <summary>
        /// MaxQuant specific resolution of PTM-site positions
        /// </summary>
        public Dictionary<int, List<ModificationObject>> maxquantVariableModPosDictionary = new Dictionary<int, List<ModificationObject>>();
        public List<ModificationNeutralLossType> mqSiteSpecificNeutrallossTypeList = new List<ModificationNeutralLossType>();
        public HashSet<string> mqSiteSpecificNeutralLossKeyList = new HashSet<string>();
        public HashSet<string> mqActiveVariableModifications = new HashSet<string>();
        public HashSet<string> mqActiveFixedModification = new HashSet<string>();
        public List<string> mqSpecificVariableModifications = new List<string>();
        public Dictionary<object, object> mqSiteModProbability = new Dictionary<object, object>();

        /// <summary>
        /// The body is empty, so PrecursorId is not stored; the collections already exist through
        /// their field initializers.
        /// </summary>
        public PrecursorMetaContainer(string PrecursorId)
        {
        }

        /// <summary>
        /// A unique add function to create new channels with IDs.
        /// </summary>
        /// <param name="id"></param>
        public void addFragmentGroupMeta(short id)
        {
            // An existing entry is never replaced, so calling this twice with the same id keeps
            // the first FragmentGroupMeta and its contents.
            if (!fragmentGroupMetaDictionary.ContainsKey(id))
                fragmentGroupMetaDictionary[id] = new FragmentGroupMeta(id);
        }

        /// <summary>
        /// Returns some FragmentGroup ID or creates one using addNewIfNotFound property
        /// </summary>
        /// <param name="id"></param>
        /// <param name="addNewIfNotFound"></param>
        /// <returns></returns>
        public FragmentGroupMeta getChannelMeta(short id, bool addNewIfNotFound)
        {
            FragmentGroupMeta channel;
            // The short id is widened to the dictionary's int key, so it finds entries stored
            // under the same number.
            if (fragmentGroupMetaDictionary.TryGetValue(id, out channel))
                return channel;

            if (addNewIfNotFound)
            {
                // The entry is created through addFragmentGroupMeta and then read back, so the
                // caller gets the instance that is actually stored.
                addFragmentGroupMeta(id);
                return fragmentGroupMetaDictionary[id];
            }
            // Reached only when the id is absent and creation was not requested.
            return null;
        }

        /// <summary>
        /// Similiar to getChannelMeta, but looks through all channels for a CMID
        /// </summary>
        /// <param name="cmid"></param>
        /// <returns></returns>
        public FragmentGroupMeta getChannelMetaFromCMID(string cmid, bool addNewIfNotFound, ref bool alreadyExists)
        {
            // Starting at 0 means an empty dictionary yields new id 1; with existing ChannelIds 1
            // and 3 and no match, the new entry gets id 4.
            int maxId = 0;

            foreach (var fragment in fragmentGroupMetaDictionary.Values)
            {
                // A plain string Equals is called on each entry, so the match against cmid is
                // exact and case-sensitive, and the first match found is returned.
                if (fragment.CanonicalMoleculeID.Equals(cmid))
                {
                    alreadyExists = true;
                    return fragment;
                }
                else
                {
                    maxId = Math.Max(maxId, fragment.ChannelId);
                }
            }

            // The ref flag tells the caller whether the returned entry was found or newly created;
            // it is also false when null is returned.
            alreadyExists = false;
            if (addNewIfNotFound)
            {
                var newid = maxId + 1;
                addFragmentGroupMeta((short)newid);
                return fragmentGroupMetaDictionary[(short)newid];
            }
            else
                return null;
        }

        /// <summary>
        /// Convenience overload for callers that do not need to know whether the entry already
        /// existed.
        /// </summary>
        public FragmentGroupMeta getChannelMetaFromCMID(string cmid, bool addNewIfNotFound)
        {
            var exists = false;
            return getChannelMetaFromCMID(cmid, addNewIfNotFound, ref exists);

        }

        /// <summary>
        /// Creates nothing: it returns the ChannelId of the entry whose CanonicalMoleculeID equals
        /// cmid, or else the id a new entry would get. It scans a list copy of the values.
        /// </summary>
        public short getChannelMeta(string cmid)
        {
            // Get a copy of channels
            List<FragmentGroupMeta> tmpList = fragmentGroupMetaDictionary.Values.ToList<FragmentGroupMeta>();
            // Starting at -1 means an empty dictionary yields 0, unlike getChannelMetaFromCMID,
            // which yields 1 in the same case.
            short maxId = -1;
            foreach (var fragment in tmpList)
            {
                if (fragment.CanonicalMoleculeID.Equals(cmid))
                    return fragment.ChannelId;
                if (fragment.ChannelId > maxId)
                    maxId = fragment.ChannelId;
            }
            // Example: with ChannelIds 0 and 2 and no match, the result is 3.
            return (short)(maxId + 1);
        }

        /// <summary>
        /// Fragment Group Meta Dictionary
        /// Stores FragmentGroupMeta which stores all infos that are grouped by some key
        /// </summary>
        public Dictionary<int, FragmentGroupMeta> fragmentGroupMetaDictionary = new Dictionary<int, FragmentGroupMeta>();

        /// <summary>
        /// Identifies precursors of High Recall Method kit peptides as local relays for evidence.
        /// </summary>
        public Boolean IsHRMKitPeptide
        {
            get
            {
                // The byte is passed by value to read a bit; the setter passes it by ref so that
                // the helper can update this field in place.
                return Util.getBSP1Flag(BSP_ISHRMKITPEPTIDE, bitSetForValues1);
            }
            set
            {
                Util.setBSP1Flag(value, BSP_ISHRMKITPEPTIDE, ref bitSetForValues1);
            }
        }

        /// <summary>
        /// Bit 0 of bitSetForValues1; the default byte value of zero makes this false until it is
        /// set.
        /// </summary>
        public Boolean IsTarget
        {
            get
            {
                return Util.getBSP1Flag(BSP_ISTARGET, bitSetForValues1);
            }
            set
            {
                Util.setBSP1Flag(value, BSP_ISTARGET, ref bitSetForValues1);
            }
        }      
        
        /// <summary>
        /// Uses bit 1 of the second byte, although it goes through the same BSP1 helpers as the
        /// first-byte flags.
        /// </summary>
        public Boolean IsMetaInvalid
        {
            get
            {
                return Util.getBSP1Flag(BSP_ISINVALID, bitSetForValues2);
            }
            set
            {
                Util.setBSP1Flag(value, BSP_ISINVALID, ref bitSetForValues2);
            }
        }

        public Boolean IsReferencePeptide
        {
            get
            {
                return Util.getBSP1Flag(BSP_ISREFERENCEPEPTIDE, bitSetForValues1);
            }
            set
            {
                Util.setBSP1Flag(value, BSP_ISREFERENCEPEPTIDE, ref bitSetForValues1);
            }
        }

        public Boolean HasModificationInformation
        {
            get
            {
                return Util.getBSP1Flag(BSP_HASMODIFICATIONINFORMATION, bitSetForValues1);
            }
            set
            {
                Util.setBSP1Flag(value, BSP_HASMODIFICATIONINFORMATION, ref bitSetForValues1);
            }
        }
        public Boolean IsContaminant
        {
            get
            {
                return Util.getBSP1Flag(BSP_ISCONTAMINANT, bitSetForValues1);
            }
            set
            {
                Util.setBSP1Flag(value, BSP_ISCONTAMINANT, ref bitSetForValues1);
            }
        }
        /// <summary>
        /// The getter returns null until a non-null value has been assigned. Because assigning null
        /// changes no bits, once this holds true or false it cannot return to null.
        /// </summary>
        public Boolean? isProteoTypic
        {
            get
            {
                if (Util.getBSP1Flag(BSP_ISPROTEOTYPICSET, bitSetForValues1))
                {
                    return Util.getBSP1Flag(BSP_ISPROTEOTYPIC, bitSetForValues1);
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    // The value bit is written first and the "is set" bit second; both are in
                    // bitSetForValues1, at bits 2 and 6.
                    Util.setBSP1Flag(value.Value, BSP_ISPROTEOTYPIC, ref bitSetForValues1);
                    Util.setBSP1Flag(true, BSP_ISPROTEOTYPICSET, ref bitSetForValues1);
                }
            }
        }
        /// <summary>
        /// The value bit is bit 7 of bitSetForValues1, while its "is set" marker is bit 0 of
        /// bitSetForValues2. The getter returns null whenever the marker is clear.
        /// </summary>
        public Boolean? passedReportFilter
        {
            get
            {
                if (Util.getBSP1Flag(BSP_ISREPORTFILTERSET, bitSetForValues2))
                {
                    return Util.getBSP1Flag(BSP_PASSEDREPORTFILTER, bitSetForValues1);
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    Util.setBSP1Flag(value.Value, BSP_PASSEDREPORTFILTER, ref bitSetForValues1);
                    Util.setBSP1Flag(true, BSP_ISREPORTFILTERSET, ref bitSetForValues2);
                }
                else
                {
                    // Only the marker is cleared and the old value bit stays. So true, then null,
                    // then true again reads true, and true followed by null reads null.
                    Util.setBSP1Flag(false, BSP_ISREPORTFILTERSET, ref bitSetForValues2);
                }

            }
        }


        public string SearchEngineModifiedSequence { get; set; }

        public string SEAnnotatedAllProteinIds { get; set; }

        public string SEAnnotatedPGenes { get; set; }

        /// <summary>
        /// Has no initializer, so it stays null until it is assigned.
        /// </summary>
        public List<int> NonTerminalModificationSites { get; set; }
        public float SSRCalcRt { get; set; }

        public float SSRCalciRT { get; set; }

        public string MQEvidenceFileBasedProteinId { get; set; }

        public string PrimaryIsotopeCanonicalMoleculeID { get; set; }
        public string IntPMID { get; set; }
        public string PrimaryMoleculeId { get; set; } 

        public byte Charge { get; set; }

        public byte MissedCleavages { get; set; }
        public string SEAnnotatedLeadingProteinIds { get; set; }

        public string SEAnnotatedProteinDescription { get; set; }
        public float ExpectediRT { get; set; }

        public double PICMIDMZ { get; set; }
        public float NormalizediRT { get; set; } 



        /// <summary>
        /// Has an internal setter, so only code in this assembly can assign it; other callers can
        /// only read it.
        /// </summary>
        public float RelativeNormalizedMS1Quantity { get; internal set; }
        /// <summary>
        /// 0-indexed ranking over all reported channels, with 0 being the highest abundant precursor
        /// </summary>
        public UInt16 RelativeNormalizedRank { get; internal set; }



        public float MedianRTEmpirical { get; internal set; }
        public float MedianSSRCalcRT { get; internal set; }
        public float MedianRetentionLength { get; internal set; }
        public float MaxRetentionLength { get; internal set; }


        /// <summary>
        /// Also set only from within this assembly, and null until it is assigned.
        /// </summary>
        public RetentionTimePeptide RtInfo { get; internal set; }

        public string AllMatchingProteins { get; internal set; }
        public string StrippedSequence { get; set; }


        /// <summary>
        /// An unsigned 16-bit count, with a range of 0 to 65535.
        /// </summary>
        public UInt16 EvidenceCount { get; set; }
    }

}
