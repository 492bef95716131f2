/*
 * Holds one observed fragment ion of a peptide: its measured m/z and intensity are stored on the
 * instance, while its identity (ion type, position, charge, loss type) lives in a process-wide
 * FragmentMeta registry shared through an integer MetaKey. Theoretical m/z, evidence count,
 * normalized intensity and rank are not stored here; they are read from, and written to, the
 * FragmentMetric that the grandparent returns for this MetaKey. Report filters, labels, IDs and
 * grouping keys are built from these two sources. The constructor that takes ion details, or
 * copyAnnotation, must set MetaKey before any identity accessor is used. Report visibility and
 * assay exclusion are bits in a byte field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessageLoggerNS;
using ReportableInterface;
using ReportManager.ReportAttributes;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using ProteomicsTools.TransferObjects.BasicObjects;
using FragLib.TransferObjects;
using ProteomicsTools.Molecule;
using PelbeRex.Stats.Normalization.RelativeWithinGroup;
using GenesisEnvironmentUtil;
using ProteomicsTools.Data.TransitionMeasurement;

namespace Genesis.TransferObjects
{
	/// <summary>
	/// Grouped in reports by the short fragment ID string under a long parent key
	/// (IGroup&lt;string, long&gt;); see getEntityGroupingKey and getEntityParentGroupingKey.
	/// </summary>
	[ReportableClass("Fragment Report", "FragmentIon", typeof(FragmentIon), null, 0, "REPORT_TRANSITIONGROUP_ICO", true, false, 1)]
	public class FragmentIon : AFragmentIon, IReportable, IGroup<string, long>
	{
		public static int invalidFragmentIonTypeCount = 0;

		public static int invalidFragmentDeltaMzCount = 0;

        public static HashSet<string> unsupportedFragmentType = new HashSet<string>();

		/// <summary>
		/// Must match the key given in the ReportableFilter attribute on relativeIntensityFilter.
		/// </summary>
		public const string MinimumRelativeFragmentIonIntensityFilterKey = "MinimumRelativeIntensityFilter";

		/// <summary>
		/// Must match the key given in the ReportableFilter attribute on ionTypeFilter.
		/// </summary>
		public const string IonTypeFilterKey = "ionTypeFilter";

        /*========Bit Flag Definitions=========*/
        private static int BSP_PASSEDREPORTFILTER = 0;//used to indicate whether the item should be displayed in the report
        /// <summary>
        /// Each constant is a bit position in bitSet, read and written through Util.getBSP1Flag and
        /// Util.setBSP1Flag.
        /// </summary>
        private static int BSP_EXCLUDEFROMASSAY = 1;//Excluded from the downstream assaying
        /// <summary>
        /// When set, showInReport returns false for the ion.
        /// </summary>
        private static int BSP_INVALID = 2;
        /*======================================*/

        public byte bitSet = 0x0000;

		/// <summary>
		/// Holds the last MetaKey handed out; it is incremented before use, so the first key is 1
		/// and key 0 never has a registry entry.
		/// </summary>
		public static int MetaCounter = 0;

        public static int lossTypeCounter = 0;

        /// <summary>
        /// Keyed by the string from FragmentMeta.getFragmentMetaId, so ions with the same type,
        /// position, charge and loss delta mass share one FragmentMeta and one MetaKey.
        /// </summary>
        public static Dictionary<string, FragmentMeta> fragmentMetaDictionary = new Dictionary<string, FragmentMeta>();

		/// <summary>
		/// Maps MetaKey back to its FragmentMeta; the Meta property resolves through this.
		/// </summary>
		public static Dictionary<int, FragmentMeta> fragmentMetaLookup = new Dictionary<int, FragmentMeta>();

		public static Dictionary<string, int> lossTypeLookup = new Dictionary<string, int>();

        /// <summary>
        /// Forwards to the owning peptide's channel.
        /// </summary>
        public int getMessageChannel() { return getParent().getMessageChannel(); }

		public static Dictionary<string, FragmentMetric> fragmentMetricDictionary = new Dictionary<string, FragmentMetric>();

        /// <summary>
        /// Ascending rank, so rank 1 sorts before rank 2.
        /// </summary>
        public static Comparison<FragmentIon> NormalizedRankComparer = delegate(FragmentIon f1, FragmentIon f2)
        {
            return f1.RankByNormalizedRelativeIntensity.CompareTo(f2.RankByNormalizedRelativeIntensity);
        };

        public static Comparison<FragmentIon> MeasuredMZComparer = delegate(FragmentIon f1, FragmentIon f2)
        {
            return f1.MeasuredMZ.CompareTo(f2.MeasuredMZ);   
        };

        /// <summary>
        /// Orders by evidence count, highest first, then by rank ascending; e.g. (evidence 5, rank
        /// 3) comes before (3, 1), which comes before (3, 2).
        /// </summary>
        public class FragmentEvidenceSort : IComparer<FragmentIon>
        {
            public int Compare(FragmentIon f1, FragmentIon f2)
            {
                int compare = f2.EvidenceCount.CompareTo(f1.EvidenceCount);//descending

                if (compare == 0)
                {
                    compare = f1.RankByNormalizedRelativeIntensity.CompareTo(f2.RankByNormalizedRelativeIntensity);
                }

                return compare;
            }
        }

        /// <summary>
        /// Leaves MetaKey at 0, which has no registry entry, so Meta returns null until MetaKey is
        /// set or copyAnnotation is called.
        /// </summary>
        public FragmentIon()
        { }

        public FragmentIon(LossType lossType, IonTypes ionType, ushort number, byte charge)
        {
            // The ID uses the loss delta mass rather than the loss object, so two loss types with
            // equal delta mass map to the same FragmentMeta.
            string fragId = FragmentMeta.getFragmentMetaId(ionType.ToString(), number.ToString(), charge, lossType.DeltaMass);
            FragmentMeta fragmentMeta;

            if (!fragmentMetaDictionary.TryGetValue(fragId, out fragmentMeta))
            {
                fragmentMeta = new FragmentMeta();

                fragmentMeta.Type = ionType;
                fragmentMeta.LossType = lossType;
                fragmentMeta.Charge = charge;
                fragmentMeta.Position = number;
                fragmentMeta.Id = fragId;

                // Incremented before assignment so the new key differs from every earlier one.
                FragmentIon.MetaCounter++;
                fragmentMeta.MetaKey = FragmentIon.MetaCounter;

                fragmentMetaDictionary.Add(fragId, fragmentMeta);
                fragmentMetaLookup[MetaCounter] = fragmentMeta;
            }

            // Either the reused key of an existing meta or the one just created.
            this.MetaKey = fragmentMeta.MetaKey;
        }

        /// <summary>
        /// This is a workaround for UID problem.  Currently each transition had its own UID, so even if they were identical in M/Z and score, as long as the measurement differed the two transitions
        /// would show up as two different peaks.  This function ensures that the UID is properly copied from one peak to another to avoid this problem.
        /// </summary>
        /// <param name="other">UID will be copied from this peak</param>
        public void copyAnnotation(FragmentIon other)
        {
            // Only the identity key is shared; measured m/z and intensity stay as they were.
            this.MetaKey = other.MetaKey;
        }

        /// <summary>
        /// Tries to recover the phosphopeptide H3PO4 neutral loss by shifting the theoretical m/z of the fragment
        /// </summary>
        /// <returns>true if recovery succeeded, false if attempt is invalid</returns>
        public bool tryRecoverModSpecificNeutralLossType()
        {
            // Any exception during the ancestor walk is printed to the console and the method
            // returns false.
            try
            {
                //look for the modification neutral loss delta mass error
                var lossTypeId = getParent().getParent().getParent().getModSpecificNeutralLossTypeClppIdString(false);

                if (lossTypeId.Equals("+H3+O4+P"))
                {
                    // Accepts deviations strictly between 97.5 and 98.5; e.g. theoretical 602.5
                    // and measured 700.3 give 97.8, and the shift makes the theoretical 700.3.
                    if (AbsDeltaMZ > 97.5 && AbsDeltaMZ < 98.5)
                    {
                        var fragmentMetric = getParent().getParent().getFragmentMetric(this.MetaKey);

                        // Returns true even when no metric exists and nothing was shifted.
                        if (fragmentMetric != null)
                        {
                            /*add H3PO4 distance so that fragment can be recovered*/
                            fragmentMetric.TheoreticalMZ += 97.8;
                        }

                        return true;
                    }
                }
                else if (lossTypeId.Equals("+C8+H13+N+O5"))
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Console.Write(e);
            }
            return false;
        }

        /// <summary>
        /// A missing key is caught: the stack trace is logged at verbose developer level and null
        /// is returned, so accessors such as Type then fail when they dereference it.
        /// </summary>
        public FragmentMeta Meta
        {
            get
            {
                try
                {
                    return FragmentIon.fragmentMetaLookup[this.MetaKey];
                }
                catch (Exception e)
                {
                    MessageLoggerNS.MessageLogger.getInstance().logLine(e.StackTrace, ErrorLevel.VERBOSE, MessageType.DEVELOPER, e, this.getParent().getParent().getExperiment().getMessageChannel());
                }

                return null;
            }
        }

        public int MetaKey { get; set; }

        /// <summary>
        /// Identity comes only from the shared meta, so the setter throws NotSupportedException
        /// rather than changing it.
        /// </summary>
        public override IonTypes Type
        {
            get
            { return this.Meta.Type; }
            set
            {
                throw new NotSupportedException();
            }
        }

        public override ushort Position
        {
            get
            {
                return this.Meta.Position;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public override LossType LossType
        {
            get { return this.Meta.LossType; }
        }

        public override byte Charge
        {
            [ReportableValue("Fragment Charge", "FragmentCharge", EnvironmentVariables.SoftwareVersionType.All, ReportFormat.Normal, false, ReportFormat.Normal, enumIndice: (int)EnumMTFKeys.Z)]
            get { return this.Meta.Charge; }
        }

        /// <summary>
        /// Passes only if the theoretical m/z in every fragment group that has this fragment lies
        /// within [Min, Max]; e.g. 450 and 520 pass the defaults, 1850 fails. With no group, min
        /// stays above max, so it fails. A NaN m/z also fails, since Math.Min and Math.Max carry
        /// NaN and the comparisons are then false.
        /// </summary>
        [ReportableFilter("Fragment m/z", "FragmentIonMzFilter", EnvironmentVariables.SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.FragmentIonType)]
        public bool mzFilter(double Min = 300, double Max = 1800)
        {
            // These starting values are overwritten by the callee before they are read.
            double tempMin = double.NaN;
            double tempMax = double.NaN;
            this.getAcrossChannelsTheoreticalMz(ref tempMin, ref tempMax);

            return (tempMin <= tempMax && tempMin >= Min && tempMax <= Max);
        }
 
        /// <summary>
        /// The listed types are excluded: an ion whose type name exactly matches an entry
        /// (case-sensitive) fails, and a null list keeps every ion.
        /// </summary>
        [ReportableFilter("Ion Type", "ionTypeFilter", EnvironmentVariables.SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.FragmentIonType, filterType: FilterType.SelectionBasedFilter)]
        public bool ionTypeFilter(string[] types)
        {
            string t = this.Type.ToString();

            if (types == null)
            {
                return true;
            }

            for (int i = 0; i < types.Length; i++)
            {
                if (t.Equals(types[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Fails only when this ion has fewer than N evidences while the great-grandparent has at
        /// least N; e.g. N = 2 with ion 1 and ancestor 3 fails, and with ion 1 and ancestor 1 it
        /// passes.
        /// </summary>
        public bool evidenceCountFilter(int N = 1)
        {
            return (this.EvidenceCount >= N || this.getParent().getParent().getParent().EvidenceCount < N);
        }

        /// <summary>
        /// With the default 3, positions 1 and 2 are dropped.
        /// </summary>
        [ReportableFilter("Ion Number", "IonNumberFilter", EnvironmentVariables.SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.FragmentIonType)]
        public bool ionNumberFilter(int N = 3)
        {
            return this.Meta.Position >= N;
        }

        /// <summary>
        /// A missing metric yields NaN, which fails any comparison.
        /// </summary>
        [ReportableFilter("Relative Intensity", "MinimumRelativeIntensityFilter", EnvironmentVariables.SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.FragmentIonType)]
        public bool relativeIntensityFilter(double n = 5)
        {
            return this.NormalizedRelativeIntenisty >= n;
        }

        /// <summary>
        /// Passes only ions with no neutral loss.
        /// </summary>
        public bool lossTypeFilter()
        {
            return this.Meta.LossType.Equals(CommonLossTypes.None);
        }

        public bool fragmentChargeFilter(int n = 3)
        {
            return this.Meta.Charge <= n;
        }

        /// <summary>
        /// The full form prefixes the grandparent's charged canonical molecule ID; the short form
        /// is unique only within that molecule.
        /// </summary>
        public string getFragmentID(bool full)
        {
            if (full)
            {
                return this.getParent().getParent().CanonicalMoleculeIDWithCharge + this.Meta.Id;
            }
            else
            {
                return this.Meta.Id;
            }
        }

        /// <summary>
        /// E.g. type y, position 7, charge 2 gives "y7 (+2)"; with a loss it gives "y7-" followed
        /// by the loss type, then " (+2)".
        /// </summary>
        public string getFragmentLabel()
        {
            if (this.Meta.LossType.Equals(CommonLossTypes.None))
            {
                return this.Meta.Type + this.Meta.Position + " (+" + this.Meta.Charge + ")";
            }
            else
            {
                return this.Meta.Type + this.Meta.Position + "-" + this.Meta.LossType + " (+" + this.Meta.Charge + ")";
            }
        }

        /// <summary>
        /// Returns the residues the ion does not cover; for PEPTIDEK, y3 gives "PEPTI" and b3 gives
        /// "TIDEK". Unknown and other ion types give null. A position beyond the sequence length
        /// throws, because nothing here catches it.
        /// </summary>
        public string UnChargedFragmentSequence
        {
            get
            {
                var peptideSequence = this.getParent().getParent().StrippedSequence;

                if (Meta.Type == IonTypes.unknown)
                {
                }
                else if (this.Meta.Type.Equals(IonTypes.y))
                {
                    return peptideSequence.Substring(0, peptideSequence.Length - this.Meta.Position);
                }
                else if (this.Meta.Type.Equals(IonTypes.b))
                {
                    return peptideSequence.Substring(this.Meta.Position);
                }

                return null;
            }
        }

        public bool ValidateAbsDeltaMz()
        {
            // The tolerance is in ppm of the theoretical m/z; e.g. at 500 m/z a 20 ppm tolerance
            // would allow 0.01. A NaN theoretical fails.
            if (AbsDeltaMZ <= this.TheoreticalMZ / 1000000.0 * Util.FRAGMENT_DELTA_MZ_PPM_TOLERANCE)
			{
                return true;
            }
			else
			{
                return false;
            }
        }

        /// <summary>
        /// Returns the residues the ion covers; for PEPTIDEK, y3 gives "DEK" and b3 gives "PEP".
        /// Any exception, such as a position beyond the sequence length, is swallowed and null is
        /// returned.
        /// </summary>
        public string ChargedFragmentSequence
        {
            get
            {
                try
                {
                    var peptideSequence = this.getParent().getParent().StrippedSequence;

                    if (Meta.Type == IonTypes.unknown)
                    {
                    }
                    else if (this.Meta.Type.Equals(IonTypes.y))
                    {
                        return peptideSequence.Substring(peptideSequence.Length - this.Meta.Position);
                    }
                    else if (this.Meta.Type.Equals(IonTypes.b))
                    {
                        return peptideSequence.Substring(0, this.Meta.Position);
                    }
                }
                catch (Exception)
                {
                    Console.Write("");
                }
                return null;
            }
        }

        /// <summary>
        /// Returns 0 when the grandparent has no metric for this key.
        /// </summary>
        public ushort EvidenceCount
        {
            get
            {
                var fm = this.getParent().getParent().getFragmentMetric(MetaKey);

                if (fm != null)
                {
                    return fm.EvidenceCount;
                }

                return 0;
            }
        }

        /// <summary>
        /// Returns NaN when no metric exists, which makes AbsDeltaMZ NaN and makes the m/z filters
        /// fail.
        /// </summary>
        public override double TheoreticalMZ
        {
            [ReportableValue("Fragment m/z", "FragmentMz", EnvironmentVariables.SoftwareVersionType.All, ReportFormat.Normal, false, ReportFormat.Normal, enumIndice: (int)EnumMTFKeys.PRODUCTMZ)]
            get
            {
                FragmentMetric fm = this.getParent().getParent().getFragmentMetric(MetaKey);
                if (fm != null)
                {
                    return fm.TheoreticalMZ;
                }
                return double.NaN;
            }
        }

        /// <summary>
        /// Obtains the range of the theoretical m/z of this fragment across all fragment groups
        /// </summary>
        public void getAcrossChannelsTheoreticalMz(ref double minimumMz, ref double maximumMz)
        {
            // Fragment groups come from the great-grandparent; groups without a metric for this
            // MetaKey are skipped.
            List<FragmentGroup> fragmentGroups = this.getParent().getParent().getParent().getFragmentGroups();

            // These sentinels make an empty result show as minimum > maximum, which mzFilter
            // treats as a failure.
            minimumMz = double.MaxValue;
            maximumMz = double.MinValue;
            FragmentMetric fragmentMetric;
            foreach (FragmentGroup fragGroup in fragmentGroups)
            {
                fragmentMetric = fragGroup.getFragmentMetric(MetaKey);
                if (fragmentMetric != null)
                {
                    minimumMz = Math.Min(minimumMz, fragmentMetric.TheoreticalMZ);
                    maximumMz = Math.Max(maximumMz, fragmentMetric.TheoreticalMZ);
                }
            }
        }

        public override float MeasuredMZ
        {
            get { return this.measuredMZ; }
            set { this.measuredMZ = value; }
        }
        public override double AbsDeltaMZ
        {
            // Uses the theoretical m/z from the metric, so it is NaN when no metric exists.
            get { return Math.Abs(this.TheoreticalMZ - this.measuredMZ); }
        }

        public override float Intensity
        {
            get { return this.intensity; }
            set { this.intensity = value; }
        }

        /// <summary>
        /// Reads and writes the shared metric, so a set is visible to every ion with this MetaKey
        /// under the same grandparent. When no metric exists, the set does nothing.
        /// </summary>
        public float NormalizedRelativeIntenisty
        {
            [ReportableValue("Relative Intensity", "RelativeIntensity", EnvironmentVariables.SoftwareVersionType.All, ReportFormat.Normal, false, ReportFormat.Normal, enumIndice: (int)EnumMTFKeys.LIBRARYINTENSITY)]
            get
            {
                var fm = this.getParent().getParent().getFragmentMetric(MetaKey);
                if (fm != null)
                {
                    return fm.NormalizedRelativeIntensity;
                }
                return float.NaN;
            }
            set
            {
                FragmentMetric fm = this.getParent().getParent().getFragmentMetric(MetaKey);
                if (fm != null)
                {
                    fm.NormalizedRelativeIntensity = value;
                }
            }
        }

        /// <summary>
        /// Stored on the shared metric, like the intensity above; it returns 0 and ignores writes
        /// when no metric exists.
        /// </summary>
        public ushort RankByNormalizedRelativeIntensity
        {
            get
            {
                FragmentMetric fm = this.getParent().getParent().getFragmentMetric(MetaKey);
                if (fm != null)
                {
                    return fm.RankByNormalizedIntensity;
                }
                return 0;
            }
            set
            {
                FragmentMetric fm = this.getParent().getParent().getFragmentMetric(MetaKey);
                if (fm != null)
                {
                    fm.RankByNormalizedIntensity = value;
                }
            }
        }

        #region IReportable Members

        /// <summary>
        /// Casts the owner, so an owner that is not a Peptide throws InvalidCastException.
        /// </summary>
        public Peptide getParent()
        {
            return (Peptide)this.getOwner();
        }

        public List<object> getChildren(ReportableConsumer consumer)
        {
            return null;
        }
        public object getReportableParent()
        {
            return (MS2Spectra)this.getOwner();
        }
        public void preApplyFilter(IValidateReportableFilter filters)
        {
        }

        /// <summary>
        /// Hides invalid ions for every consumer.
        /// </summary>
        public bool showInReport(ReportableConsumer consumer)
        {
            return !Invalid;
        }

        public bool isVisibleInCurrentVersion(int softwareVersion, ReportableConsumer consumer)
        {
            return true;
        }

        /// <summary>
        /// Only the view gets a container ID, the short fragment ID, so that matching fragments of
        /// different entries share a container.
        /// </summary>
        public string getReportableContainerId(ReportableConsumer consumer)
        {
            if (consumer == ReportableConsumer.VIEW) // only appears in view
            {
                return getFragmentID(false);
            }

            return null;
        }

        public bool allowGrouping(ReportableConsumer consumer)
        {
            return consumer.Equals(ReportableConsumer.VIEW);
        }

        public string getEntityGroupingKey(bool longKey)
        {
            return this.getFragmentID(false);
        }

        /// <summary>
        /// Groups fragments under the ID of the great-grandparent.
        /// </summary>
        public long getEntityParentGroupingKey(bool longKey)
        {
            return this.getParent().getParent().getParent().ID;
        }

        /// <summary>
        /// Returns the raw measured intensity; valueType and recalculate are not used.
        /// </summary>
        public double getEntityObservedQuantity(string valueType, bool recalculate)
        {
            return this.intensity;
        }

        public double getEntityPredictedQuantity(string valueType = null)
        {
            throw new NotSupportedException();
        }

        public override string ToString()
        {
            return this.getFragmentID(false);
        }

        public Dictionary<string, string> getMetaInfo()
        {
            return null;
        }
        #endregion

        #region BitSet Accessors and Mutator
        /// <summary>
        /// Each flag reads or writes one bit of bitSet at its position constant.
        /// </summary>
        public bool Invalid
        {
            get { return Util.getBSP1Flag(FragmentIon.BSP_INVALID, this.bitSet); }
            set { Util.setBSP1Flag(value, FragmentIon.BSP_INVALID, ref this.bitSet); }
        }

        public bool ExcludeFromAssay
        {
            get { return Util.getBSP1Flag(FragmentIon.BSP_EXCLUDEFROMASSAY, this.bitSet); }
            set { Util.setBSP1Flag(value, FragmentIon.BSP_EXCLUDEFROMASSAY, ref this.bitSet); }
        }

        public bool PassedReportFilter
        {
            get { return Util.getBSP1Flag(FragmentIon.BSP_PASSEDREPORTFILTER, this.bitSet); }
            set { Util.setBSP1Flag(value, FragmentIon.BSP_PASSEDREPORTFILTER, ref this.bitSet); }
        }

        /// <summary>
        /// Passes ions that are still used for the assay.
        /// </summary>
        [ReportableFilter("Used For Assay", "ExcludedFromAssayFilter", EnvironmentVariables.SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.EXPORT)]
        public bool ExcludedFromAssayFilter()
        {
            return !this.ExcludeFromAssay;
        }
		#endregion
	}
}
