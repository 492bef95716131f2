/*
 * Groups the spectra (MS2Spectra) observed for one charged, modified molecule under a shared
 * FragmentGroupMeta, and exposes them to reports, QC output and histograms. The spectra sit in an
 * owned list, and most measured properties read the apex spectrum, the first one flagged IsApex.
 * When there is no apex spectrum they fall back to NaN, an empty string or 255. The owner chain
 * runs from the group to its Precursor (getParent) and two levels further up to the Experiment,
 * whose modification map the modification methods read and extend. The four selection-based
 * modification filters store their verdict in Meta.passedReportFilter, and once one of them has
 * stored a verdict, later calls to any of them return it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using MessageLoggerNS;
using ProteomicsTransferObjects;
using OwnedListLib;
using QualityControl.QCWriter;
using ProteomicsTools.Data;
using ReportableInterface;
using System.Collections;
using ReportManager.ReportAttributes;
using ReportManager;
using ChartLib.Elements.Histograms;
using System.Linq.Expressions;
using SmartAssembly.ReportUsage;
using ModificationDesigner;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using ProteomicsTools.TransferObjects;
using EnvironmentVariables;

namespace Genesis.TransferObjects
{
	[ReportableClass("Fragment Group Report", "Fragment Group", typeof(FragmentGroup), typeof(MS2Spectra), 0, "REPORT_TRANSITIONGROUP_ICO", true)]
	[QcClass("QCAssay", typeof(FragmentGroup))]
	public class FragmentGroup : AOwnedItem, IOwner,IEnumerable<MS2Spectra>, IComparable<FragmentGroup>, IReportable
	{
		/// <summary>
		/// Six of these values equal the keys given in the ReportableFilter attributes on the
		/// filter methods below; NoModificationFilter has no attribute.
		/// </summary>
		public const string ModificationFilterRemoveIfPresent = "ModFilterRemoveIfPresent";
		public const string ModFilterRemoveIfOnlyOneOfThesePresent = "ModFilterRemoveIfOnlyOneOfThesePresent";
		public const string ModificationFilterRemoveIfAnyPresent = "ModFilterRemoveIfAnyPresent";

		public const string ModificationFilterKeepIfPresent = "ModFilterKeepIfPresent";
		public const string ModFilterKeepIfOnlyOneOfThesePresent = "ModFilterKeepIfOnlyOneOfThesePresent";
		public const string ModificationFilterKeepIfAnyPresent = "ModFilterKeepIfAnyPresent";

		public const string NoModificationFilter = "NoModificationFilter";

		/// <summary>
		/// Only the constructor that takes a meta creates this list; the parameterless constructor
		/// leaves both it and Meta null.
		/// </summary>
		OwnedList<FragmentGroup,MS2Spectra> observedPeptides;


        private byte bitSet;

	    internal int getMesageChannel()
	    {
	        return getParent().getMessageChannel();
	    }


		/// <summary>
		/// Stores the meta and creates the spectra list with this group as its owner.
		/// </summary>
		public FragmentGroup(FragmentGroupMeta meta)
		{
			this.Meta = meta;
			observedPeptides = new OwnedList<FragmentGroup, MS2Spectra>(this);
		}

		public FragmentGroup()
		{

		}


		/// <summary>
		/// Does nothing when Meta is null.
		/// </summary>
		public void addFragmentMetric(int id, double mz,bool updateEvidenceCount=true)
		{
			if(Meta!=null) Meta.addFragmentIon(id, mz,updateEvidenceCount);
		}


		/// <summary>
		/// Registers the modification in the experiment-wide map, keyed by its title, if it is not
		/// there yet. A new entry gets the map's current count as its key: a map holding 3 entries
		/// gives key 3. The count is cast to ushort, so keys stay distinct only while the map holds
		/// fewer than 65,536 entries. The key is then recorded on Meta, whether the entry was new
		/// or existing.
		/// </summary>
		public void addModification(ModificationObject mo)
		{
			Experiment e = getExperiment();

			PeptideModificationMap pmm;
			if (!e.peptideModificationMap.TryGetValue(mo.Title, out pmm))
			{
				pmm = new PeptideModificationMap(mo, (ushort) e.peptideModificationMap.Count());
				e.peptideModificationMap[mo.Title] = pmm;
			}

			Meta.ModificationsPresent.Add(pmm.Key);
		}

		/// <summary>
		/// Walks three owner levels up: the Precursor, its owner, and that owner's owner.
		/// </summary>
		public Experiment getExperiment()
		{
			return getParent().getParent().getParent();
		}


		public FragmentGroupMeta Meta { get; set; }

		/// <summary>
		/// Returns null when there is no Meta.
		/// </summary>
		public FragmentMetric getFragmentMetric(int id)
		{
		    if (Meta != null) return Meta.getFragmentMetric(id);
		    return null;
		}


		/// <summary>
		/// Report children are the spectra in list order.
		/// </summary>
		public List<object> getChildren(ReportableConsumer consumer)
		{
            return this.ToList<object>();
		}

        /// <summary>
        /// Returns List of MS2Spectra (Deprecated)
        /// </summary>
        /// <returns></returns>
        public List<MS2Spectra> getPeptides()
        {
            return this.ToList();
        }

        public object getReportableParent()
        {
            return getParent();
        }

		/// <summary>
		/// First member of the list that is apex.
		/// </summary>
		[Browsable(false)]
		public MS2Spectra ApexMs2Spectra
		{
			// Scans the list on every access. Properties below read it once for the null check and
			// again for the value, so each of them scans the list twice.
			get
			{
				foreach (MS2Spectra p in this)
				{
					if (p.IsApex)
						return p;
				}

				return null;
			}
		 }


		public bool showInReport(ReportableConsumer consumer)
		{
			// The quantitative analysis consumer sees only significant groups. Because Invalid is
			// always false, every other consumer sees every group.
			if (consumer == ReportableConsumer.GenesisQuantitativeAnalysis)
				return IsSignificant && (!Invalid);
			  
			
			return !Invalid;
		}


		public bool Invalid
		{
			get
			{
				return false;

			}
		}


		#region Reportable convention
		/// <summary>
		/// Group By Ion Type cannot be performed.
		/// </summary>
		/// <param name="consumer"></param>
		/// <returns></returns>
		public bool allowGrouping(ReportableConsumer consumer)
		{

		    return false;
		}

	    public bool containsModification(string modKey)
		{
			// A group with no recorded modifications never matches, even when the formula would
			// appear in its molecule ID.
			if (Meta.ModificationsPresent.Count == 0)
				return false;

			PeptideModificationMap pmm;
		    Experiment experiment = getExperiment();
            Dictionary<string, PeptideModificationMap> peptideModMap = experiment.peptideModificationMap;
		    Dictionary<string, ModificationObject> modMap = ModificationManager.getInstance().loadModifications();
			ModificationObject mo = null;

			// The experiment map is tried first. The global modification library is consulted only
			// when that lookup fails, so mo stays null whenever pmm is found. A key found in
			// neither place does not match.
			if (!peptideModMap.TryGetValue(modKey, out pmm) && !modMap.TryGetValue(modKey, out mo))
				return false;

			// The fast path: the experiment map knows the key and Meta lists it as present.
			if (pmm!=null && Meta.ModificationsPresent.Contains(pmm.Key))
				return true;

			ModificationObject mod = pmm != null ? pmm.Modification : mo;
			
			bool containModification = false;
		    string molecularFormula = "[" + mod.TotalChemicalFormulaString + "]";
		    int loc = -1;
		    try
		    {
		        // Otherwise looks for "[formula]" in the molecule ID and accepts the match when
		        // the character just before it is one of the modification's sites. For a
		        // hypothetical ID "AM[X]K" and formula X, the match is at index 2 and "M" is
		        // checked against getSites(). Because the loop condition is > 0, a match at index
		        // 0, which has no preceding residue, ends the search.
		        while ((loc = CanonicalMoleculeID.IndexOf(molecularFormula, loc + 1)) > 0)
		        {
                    // check if modification charachter is present in one character previous to the molecular formula
		            string site = CanonicalMoleculeID[loc - 1].ToString();
		            if (mod.getSites().ContainsKey(site))
		            {
		                containModification = true;
		                break;
		            }
		        }

		    }
		    catch (Exception e)
		    {
		        // Any exception is logged to the experiment's message channel, and the method
		        // returns false.
		        MessageLogger.getInstance().logLine(e.StackTrace,ErrorLevel.ERROR,MessageType.PEP_STAT,e,getExperiment().getMessageChannel());
		        
		    }
			return containModification;
		}


		public bool significanceFilter(double Threshold = 0.005)
		{
			// Passes only for a q-value in [0, Threshold]: 0.004 passes at the default threshold
			// and 0.006 fails. A NaN q-value, as when there is no apex, fails both comparisons.
			return (QValue >= 0) && (QValue <= Threshold);
		}

        /// <summary>
		/// Remove if Present
        /// </summary>
        /// <param name="moList"></param>
        /// <returns></returns>
		[ReportableFilter("Remove Modifications", "ModFilterRemoveIfPresent", SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.EXPORT, filterType: FilterType.SelectionBasedFilter)]
		public bool removeIfOneOfTheseModificationPresent(string[] moList = null)
		{
		    // A stored verdict on Meta short-circuits the method, and it is returned even when
		    // moList differs from the call that produced it. Nothing in this class clears it.
		    if (Meta.passedReportFilter != null)
		        return Meta.passedReportFilter.Value;

            // A null list passes and stores true.
            if (moList != null)
			{
				for (int i=0 ; i < moList.Length;i++)
				{
				    // Names that getModificationName cannot map are skipped rather than counted.
				    string modificationName = getModificationName(moList[i]);

				    if (modificationName == null) continue;

                    if (containsModification(modificationName))
				    {
                        Meta.passedReportFilter = false;
                        return false;
				    }
				}
			}


			Meta.passedReportFilter = true;
			return true;
		}

	    /// <summary>
	    /// For ProteinProspector runs, the selected name is translated to a library title through
	    /// the experiment's map, and an unmapped name yields null. For any other search engine the
	    /// name is returned unchanged.
	    /// </summary>
	    private string getModificationName(string selectedModificationName)
	    {
	        string modobj = null;
            if (getParent().getParent().SearchEngine == ProteomicsTools.Data.SearchEngine.ProteinProspector)
            {
                ModificationObject moobj=null;
                if (getParent().getParent().getParent().unAmbiguousPDModificationMapToModRepository.TryGetValue(selectedModificationName, out moobj))
                {
                    modobj = moobj.Title;
                }
            }
            else
            {
                modobj = selectedModificationName;
            }

	        return modobj;
	    }

        /// <summary>
        /// Remove if the only modification present in selection are present
        /// AND Peptide has none of the other modifications in selection.
        /// </summary>
        /// <param name="moList"></param>
        /// <returns></returns>
		[ReportableFilter("Remove If Exclusive", "ModFilterRemoveIfOnlyOneOfThesePresent", SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.EXPORT, filterType: FilterType.SelectionBasedFilter)]
		public bool removeIfOnlyOneOfTheseModificationsPresent(string[] moList = null)
        {
            // A null list passes without reading or writing the stored verdict.
            if (moList == null)
                return true;
           
            if (Meta.passedReportFilter != null)
                return Meta.passedReportFilter.Value;

		    // Every selected name that matches adds a hit, so a name selected twice counts twice.
		    int hits = 0;
		    for (int i = 0; i < moList.Length; i++)
		    {
		        string modificationName = getModificationName(moList[i]);

		        if (modificationName == null) continue;

                if (containsModification(modificationName))
                    hits++;
		    }


		    // Fails only when at least one name matched and the hits equal the number of recorded
		    // modifications. With {A, B} present, selecting A and B gives 2 == 2 and the group is
		    // removed; selecting only A gives 1 != 2 and the group is kept. Hits can also come
		    // from the formula scan in containsModification.
		    if (hits > 0 && hits==Meta.ModificationsPresent.Count())
		    {
                Meta.passedReportFilter = false;
                return false;
            }
            
            
		    Meta.passedReportFilter = true;
		    return true;
		}

		/// <summary>
		/// Keep if Present
		/// </summary>
		/// <param name="moList"></param>
		/// <returns></returns>
		[ReportableFilter("Keep Modifications", "ModFilterKeepIfPresent", SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.EXPORT, filterType: FilterType.SelectionBasedFilter)]
		public bool keepIfOneOfTheseModificationPresent(string[] moList = null)
		{
			// This method caches its result on Meta in the same way as
			// removeIfOneOfTheseModificationPresent.
			if (Meta.passedReportFilter != null)
				return Meta.passedReportFilter.Value;

			// With a list, the group passes as soon as one name matches. A list with no match,
			// including an empty array, fails. A null list passes.
			if (moList != null)
			{
				for (int i = 0; i < moList.Length; i++)
				{
					string modificationName = getModificationName(moList[i]);

					if (modificationName == null) continue;

					if (containsModification(modificationName))
					{
						Meta.passedReportFilter = true;
						return true;
					}
				}
				Meta.passedReportFilter = false;
				return false;
			}
			Meta.passedReportFilter = true;
			return true;
		}

		/// <summary>
		/// Keep if Present
		/// </summary>
		/// <param name="moList"></param>
		/// <returns></returns>
		[ReportableFilter("Keep If Exclusive", "ModFilterKeepIfOnlyOneOfThesePresent", SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.EXPORT, filterType: FilterType.SelectionBasedFilter)]
		public bool keepIfOnlyOneOfTheseModificationsPresent(string[] moList = null)
		{
			// Passes under the same hit rule that removeIfOnlyOneOfTheseModificationsPresent uses
			// to remove. A null list passes without touching the stored verdict.
			if (moList == null)
				return true;

			if (Meta.passedReportFilter != null)
				return Meta.passedReportFilter.Value;

			int hits = 0;
			for (int i = 0; i < moList.Length; i++)
			{
				string modificationName = getModificationName(moList[i]);

				if (modificationName == null) continue;

				if (containsModification(modificationName))
					hits++;
			}

			if (hits > 0 && hits == Meta.ModificationsPresent.Count())
			{
				Meta.passedReportFilter = true;
				return true;
			}


			Meta.passedReportFilter = false;
			return false;
		}
        /// <summary>
		/// Metric - Remove if present
        /// </summary>
        /// <returns></returns>
        [ReportableFilter("Remove If Any Modification", "ModFilterRemoveIfAnyPresent", SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.EXPORT)]
        public bool removeIfAnyModificationPresent()
		{
			// Reads Meta directly and stores no verdict; any recorded modification fails the
			// group.
			if (Meta.ModificationsPresent.Count > 0)
				return false;

			return true;
		}


		/// <summary>
		/// Metric - Keep if present
		/// </summary>
		/// <returns></returns>
		[ReportableFilter("Keep If Any Modification", "ModFilterKeepIfAnyPresent", SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.EXPORT)]
		public bool keepIfAnyPresent()
		{
			// The inverse of removeIfAnyModificationPresent, and it also stores no verdict.
			if (Meta.ModificationsPresent.Count > 0)
				return true;

			return false;
		}


		public bool noModificationFilter()
		{
			return true;
		}


		public bool isVisibleInCurrentVersion(int softwareVersion, ReportableConsumer consumer)
		{
            return true;
		}

		/// <summary>
		/// The charged molecule ID is the container id for the quantitative analysis and Hibernate
		/// consumers; every other consumer gets null.
		/// </summary>
		public string getReportableContainerId(ReportableConsumer consumer)
		{
            if(consumer == ReportableConsumer.GenesisQuantitativeAnalysis)
			    return CanonicalMoleculeIDWithCharge;

		    if (consumer == ReportableConsumer.Hibernate)
		        return CanonicalMoleculeIDWithCharge;

		    return null;
		}
		#endregion Reportable convention

		#region Properties

		/// <summary>
		/// The HistogramValue attributes below name this method, and it splits their values into
		/// Decoy and Target classes.
		/// </summary>
		private string getHistogramClassName()
		{
			return (IsDecoy ? "Decoy" : "Target");
		}
		#endregion Properties

		#region Set and get peptides
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public IEnumerator<MS2Spectra> GetEnumerator()
		{
		    	return (from p in observedPeptides.Cast<MS2Spectra>() select p).GetEnumerator();
				
		}


		public void addPSM(MS2Spectra p)
		{
			observedPeptides.Add(p);
		}

		[Browsable(false)]
		public MS2Spectra this[int index1]
		{
			get
			{
			    // An empty list yields null for any index. Otherwise the index goes straight to
			    // the list, which handles out-of-range values.
			    return (observedPeptides.Any()) ? observedPeptides[index1] : null;
			}
			set
			{

                observedPeptides[index1] = value;
			}
		}
		#endregion Set and get peptides


	    public FragmentIon cloneFragmentIon(int fMetaKey)
	    {
	        // Delegates to the apex spectrum and returns null when there is none.
	        return ApexMs2Spectra != null ? ApexMs2Spectra.cloneFragmentIon(fMetaKey) : null;
	    }

		#region Basic Properties

		/// <summary>
		/// Peptide Annotated String
		/// </summary>
		[Browsable(false)]
		public String Label
		{
			get
			{
				return 
					CanonicalMoleculeIDWithCharge;
			}
		}


		/// <summary>
		/// Variables and Invariable modifications are addede here.  The Internal accession 
		/// is initially built considering only Variable modifications. After preapply filters are applied
		/// present selected invariable modifications will be appended.
		/// </summary>
		public string CanonicalMoleculeID
		{
			get{return Meta.CanonicalMoleculeID;}
		}

		[Browsable(false)]
		public string CanonicalMoleculeIDWithCharge
		{
			get
			{
				// Built once and stored on Meta as ID, a dot, then the Precursor's charge:
				// "PEPTIDEK" at charge 2 gives "PEPTIDEK.2". Later changes to the ID or the charge
				// are not reflected.
				if (Meta.CanonicalMoleculeIDWithCharge == null)
				{
					Meta.CanonicalMoleculeIDWithCharge = CanonicalMoleculeID + "." + getParent().Charge.ToString();
				}

				return Meta.CanonicalMoleculeIDWithCharge;
			}
		}

		[Browsable(false)]
		public string MoleculeId
		{
			get { return Meta.MoleculeId; }
			
		}

		[Browsable(false)]
		public string IntMID
		{
			get { return Meta.IntMID; }
		}

		public string IntMidCharge
		{
		    // Unlike CanonicalMoleculeIDWithCharge, this is rebuilt on every call.
		    get { return IntMID + "." + getParent().Charge; }
		}

		[Browsable(false)]
		public string MIDCharge
		{
		    get { return MoleculeId + "." + getParent().Charge; }
		}


		public double MonoisotopicMz
		{
			get{return Meta.MonoisotopicMz;}
		}

		[Browsable(false)]
		public float BasePeakIntensity
		{
            get
            {
                // Exceptions thrown while reading the base peak are swallowed, and the property
                // returns NaN.
                try
                {
                    if (ApexMs2Spectra != null)
                        return (ApexMs2Spectra.BasePeak.Intensity);

                }
                catch(Exception)
                {
                    System.Console.Write("");
                }

                return float.NaN;
            }
		}

		[Browsable(false)]
		public float PrecursorIntensity
		{
            get 
            {
                if (ApexMs2Spectra != null)
                    return (ApexMs2Spectra.PrecursorIntensity);

                return float.NaN; 
            }
		}

        public double MS1Log10Intensity
        {
            [HistogramValue("", "Log10MS1Quantity", "getHistogramClassName", 4, default(SoftwareVersionType))]
            get
            {
                // Returns the apex spectrum's Ms1Quantity unchanged; NaN when there is no apex or
                // the quantity is NaN.
                if (ApexMs2Spectra != null && !double.IsNaN(ApexMs2Spectra.Ms1Quantity))
                    return ApexMs2Spectra.Ms1Quantity;

                return double.NaN;
            }
		}

		[Browsable(false)]
		public string Ms2ScanNumber
		{
            get 
            {
                if (ApexMs2Spectra != null)
                    return ApexMs2Spectra.Ms2ScanNumber.ToString();

                return string.Empty;
            }
		}

		[Browsable(false)]
		public string ScanEvent
		{
			get	
			{
                if (ApexMs2Spectra != null)
                    return ApexMs2Spectra.ScanEvent.ToString();

                return string.Empty; 
			}
		}

		/// <summary>
		/// Peptide Header
		/// </summary>
		[Browsable(false)]
		public string Header
		{
			// Built from the first spectrum, not the apex, as
			// "RawFile:<name>;ScanNumber:<n>;MS1ID:<id>;MS2ID:<id>". The raw file name comes from
			// the Precursor's owner. The header is empty when there are no spectra.
			get { return (observedPeptides!=null && observedPeptides.Count>0 ? "RawFile:" + getParent().getParent().RawFileName+";" +"ScanNumber:"+this[0].Ms2ScanNumber+";"+"MS1ID:"+this[0].SearchEngineMS1ID+ ";" + "MS2ID:" + this[0].SearchEngineMS2ID : string.Empty); }
		}

		public Precursor getParent()
		{
			// An owner that is not a Precursor throws InvalidCastException; a null owner gives
			// null.
			return (Precursor)getOwner();
		}


		[Browsable(false)]
		public double Mass
		{
            get { return Meta.Mass; }
		}

        public double PepScore
        {
            [HistogramValue("", "Pep Score", "getHistogramClassName", 2, SoftwareVersionType.ALL)]
            get
            {
                // Reads the first spectrum, whereas ProbabilisticScore reads the apex spectrum.
                return this.Any() ? this[0].ProbabilisticScore : Double.NaN;
            }
        }

		public double QValue
		{
            [HistogramValue("", "Qvalue", "getHistogramClassName", 1, SoftwareVersionType.ALL)]
            get 
            {
                if (ApexMs2Spectra != null)
                    return ApexMs2Spectra.QValue;

                return double.NaN;
            }
		}

        /// <summary>
        /// Defines the confidence of amount peptide groups that contained this peptide
        /// Higher confidence contains less peptide groups
        /// </summary>
        public byte ConfidenceLevel
        {
            get
            {
                if (ApexMs2Spectra != null)
                    return ApexMs2Spectra.ConfidenceLevel;
                
                // Returns 255, the byte maximum, when there is no apex spectrum.
                return 255;
            }
        }

		[Browsable(false)]
		public double AdjustedQValue
		{
            // Computes 1000^(1/(q+1)), which falls as q rises: q = 0 gives 1000 and q = 1 gives
            // about 31.62. A NaN q-value gives NaN.
            get{return Math.Pow(1000,1/(QValue+1)); }
                
		}

		[Browsable(false)]
		public double DiscreteScore
		{
            [HistogramValue("", "DiscreteScore", "getHistogramClassName", 3, SoftwareVersionType.ALL)]
            get 
            {
                if (ApexMs2Spectra != null)
                    return ApexMs2Spectra.DiscreteScore;

                return double.NaN; 
            }
		}

		[Browsable(false)]
		public double ProbabilisticScore
		{
            get 
            {
                if (ApexMs2Spectra != null)
                    return ApexMs2Spectra.ProbabilisticScore;

                return double.NaN; 
            }
		}
		public string StrippedSequence
		{
			get { return getParent().StrippedSequence; }
		}
		public bool IsSignificant
		{
            get { return ApexMs2Spectra != null && ApexMs2Spectra.Significant; }
		}

		[Browsable(false)]
		public bool IsDecoy
		{
		    // Taken from the first spectrum, not the apex; false when the list is null or empty.
		    // The isDecoy property below is identical.
		    get { return observedPeptides != null && observedPeptides.Count > 0 && observedPeptides[0].isDecoy; }
		}

		public float Resolution { get; set; }

		[Browsable(false)]
		public float RetentionLength
		{
			[QcValue(57, QcValueType.Decimal, false, "Peptide Retention Length (end-start)")]
			get { return retentionLength; }
			set { retentionLength = value; }
		}

        public float MS1ApexRT
		{
            get
            {
                if (ApexMs2Spectra != null)
                    return ApexMs2Spectra.MS1ApexRT;

                return float.NaN;
            }
		}
        private float observediRT = Single.NaN;
	    public int getMessageChannel()
	    {
	        // Returns -1 when the Precursor or its owner is missing. Otherwise it uses the
	        // Experiment's channel.
	        if (getParent() != null && getParent().getParent() != null)
	            return getParent().getParent().getParent().getMessageChannel();

	        return -1;
	    }

	    private float stdeviRT = Single.NaN;
        public float StdeviRT
        {
            get { return stdeviRT; }
            set { stdeviRT = value; }
        }

        public float SumFragmentIntensity
        {
            [QcValue(22, QcValueType.Decimal, false, "TotalFragmentIntensity")]
            get;set;
        }

        public float UnassignedPrecursorIntensity
        {
            [QcValue(56, QcValueType.Decimal, false, "UnassignedPrecursorIntensity")]
            get
            {
                // Both operands default to 0 and are set separately. For example, 1000 - 600 gives
                // 400, and the result is negative when fragments sum above the MS1 quantity.
                return MS1Quantity - SumFragmentIntensity;
            }
            
        }

		public float MS1Quantity
		{
			[QcValue(23, QcValueType.Decimal, false, "MS1Quantity")]
			get;set;
		}


        public double MeasuredMz
        {
            // Removes the uncalibrated ppm error from the m/z: 500 with a 10 ppm error gives 500 -
            // 0.005 = 499.995. The result is NaN when there is no apex, because the error is then
            // NaN.
            get { return MonoisotopicMz - ((MonoisotopicMz * UnCalibratedMassErrorPPM)/1000000.0); }
            
        }

	    public float CalibratedMz
	    {
            get
            {
                if (ApexMs2Spectra != null)
                    return ApexMs2Spectra.CalibratedMz;

	            return float.NaN;
	        }
	    }

        public float UnCalibratedMassErrorPPM
        {
            [QcValue(58, QcValueType.Decimal, false, "")]
            get 
            {
                if (ApexMs2Spectra != null)
                    return ApexMs2Spectra.UncalibratedMassErrorPPM;

                return float.NaN;
            }
        }

        public float CalibratedMassErrorPPM
        {
	        get
	        {
                if (ApexMs2Spectra != null)
                    return ApexMs2Spectra.CalibratedMassErrorPPM;

	            return float.NaN;
	        }
        }

		[Browsable(false)]
		public double MzCalibrationDifference
		{
            get 
            {
                if (ApexMs2Spectra != null)
                    return ApexMs2Spectra.MzCalibrationDifference;

                return Double.NaN; 
            }
		}
		#endregion Basic Properties

		#region Remove and clear
		public void removeItem(AOwnedItem item)
		{
			// Re-sorts the remaining spectra by their own ordering after each removal.
			observedPeptides.Remove((MS2Spectra)item);
			observedPeptides.Sort();

		}

        public float NormalizedByRunMedianQuantity { get; set;}
		#endregion Remove and clear

		public override string ToString()
		{
			return CanonicalMoleculeIDWithCharge;
		}

	    internal void clearAll()
	    {
		    // Each spectrum clears its own data before the list is emptied.
		    foreach (MS2Spectra ms2 in this)
		    {
			    ms2.clearAll();
		    }
            observedPeptides.Clear();
	    }

		internal void sortFragmentsByNormalizedQuantity()
		{
            if (ApexMs2Spectra != null)
                ApexMs2Spectra.sortByNormalizedQuantity();

		}

		internal void sortFragmentsByEvidenceCount()
		{
            if (ApexMs2Spectra != null)
                ApexMs2Spectra.sortByEvidenceCountIntensity();

		}

		public Dictionary<string, string> getMetaInfo()
		{
		    return null;
		}

		public float PeakCapacity
		{
			[QcValue(61, QcValueType.Decimal, false, "PeakCapacity")]
			get; set;
		}

		public bool isDecoy
		{
		    get { return observedPeptides != null && observedPeptides.Count > 0 && observedPeptides[0].isDecoy; }
		}

		public void preApplyFilter(IValidateReportableFilter filters)
		{

		}


	    public ushort evidenceBasedWeight = 1;
		private float retentionLength = Single.NaN;

		/// <summary>
		/// Orders groups by Meta.ChannelId; both groups need a Meta.
		/// </summary>
		public int CompareTo(FragmentGroup other)
	    {
	        return Meta.ChannelId.CompareTo(other.Meta.ChannelId);
	    }

		/// <summary>
		/// Sorts groups by ascending monoisotopic m/z, for use with List.Sort and similar APIs.
		/// </summary>
		public static Comparison<FragmentGroup> MzComparer = (fg1, fg2) =>
		{
			return fg1.MonoisotopicMz.CompareTo(fg2.MonoisotopicMz);
		};
	}
}
