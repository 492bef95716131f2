/*
 * Models a precursor (peptide and charge) owned by a SuperRun, with one FragmentGroup per channel.
 * PSMs can be released and reloaded. getCachedPrecursor packs the groups into a CachedPrecursor,
 * and addPSMs unpacks one back into the groups by position, so group order must stay stable
 * between those calls. setPrecursorValues then derives the best QScore, the target PSM count and
 * the decoy flag from the loaded PSMs. PrecursorMeta holds identity (PICMID and charge),
 * per-channel metadata and protein groups. AProteinGroup picks its best-scoring protein, and
 * AProtein takes its score from precursor QScores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OwnedListLib;
using ReportableInterface;
using ReportManager.ReportAttributes;
using ProteomicsTools.TransferObjects.BasicObjects;
using ProteomicsTools.SpeclibCaching;
using MessageLoggerNS;
using ProteomicsTools.TransferObjects.Interfaces;

namespace SearchEngine_TransferObjects.CachingObjects
{
    //internally uses a List for memory efficiency
    [ReportableClass("Precursor Report", "Precursor", typeof(Precursor), typeof(FragmentGroup), 0, "REPORT_ELUTIONGROUP_ICO", true)]
    public class Precursor : APeptideFragmentStorageItem, IOwner, IEnumerable<FragmentGroup>, IReportable
    {
        private PrecursorMeta precursorMeta;
        private OwnedList<Precursor, FragmentGroup> observedFragmentGroups;
        private int nrOfPSMs;
        private bool isDecoy;
        /// <summary>
        /// NaN until setPrecursorValues runs; the first PSM seen replaces it, because NaN &gt; x is
        /// false.
        /// </summary>
        private double qscore = double.NaN;

        
        public Precursor(PrecursorMeta meta):base()
        {
            this.precursorMeta = meta;
            this.observedFragmentGroups = new OwnedList<Precursor, FragmentGroup>(this,-1);
        }
        public PrecursorMeta Meta { get => precursorMeta;}

        /// <summary>
        /// Besides clearing this precursor's groups, this clears the whole experiment-wide
        /// precursor meta held by the SuperRun's parent.
        /// </summary>
        internal void clearAll()
        {
            foreach (FragmentGroup item in this)
            {
                item.clearAll();
            }
            observedFragmentGroups.Clear();
            SuperRun.getParent().ExperimentWidePrecursorMeta.Clear();
        }

        public void LoadMe()
        {
            // Only the first fragment group is checked, on the premise that groups load together.
            // This indexes position 0 directly, so at least one group must exist.
            if (observedFragmentGroups[0].getPSMs() == null)
            {
                SearchEngineProcessLayer.Caching.StoreManager.LoadPSMsFromPrecursor(this);
            }
        }
        public string StrippedSequence { [ReportableValue("Sequence", "StrippedSequence", EnvironmentVariables.SoftwareVersionType.All, ReportableInterface.ReportFormat.All, false, ReportableInterface.ReportFormat.Both, ReportableInterface.ReportValueType.Metadata)] get => precursorMeta.StrippedSequence;  }
        public string PICMID { get => precursorMeta.PICMID; }
        public ushort Charge { [ReportableValue("Precursor charge", "PrecursorCharge", EnvironmentVariables.SoftwareVersionType.All, ReportableInterface.ReportFormat.All, false, ReportableInterface.ReportFormat.Both, ReportableInterface.ReportValueType.Metadata)] get => precursorMeta.Charge;  }
        public bool IsDecoy {get => this.isDecoy; }
        public List<List<IProtein>> ProteinGrouping {
            get => Meta.ProteinsPerGroup;
            set => Meta.ProteinsPerGroup = value;
        }
        /// <summary>
        /// This can be used to compare the precursors protein reference between two searches
        /// </summary>
        public string IdPickerInferenceId
        {
            // Joins the protein groups' InferenceIds in stored order, not sorted, with the
            // parser's group separator; for groups A then B it gives A, the separator, then B. It
            // returns "" when there are no groups or the list is null, and null if an exception is
            // thrown.
            get {
                string id = null;
                try
                {
                    StringBuilder proteinIdBd = new StringBuilder();
                    List<AProteinGroup> groups = precursorMeta.ProteinGroups;
                    if (groups != null)
                    {
                        int count_tmp = groups.Count;

                        for (int x = 0; x < count_tmp; x++)
                        {
                            proteinIdBd.Append(groups[x].InferenceId);
                            if (x < count_tmp - 1)
                            {
                                proteinIdBd.Append(ProteomicsTools.Parser.ParserUtil.PROTEIN_GROUP_SEPARATOR);
                            }
                        }
                    }
                    return proteinIdBd.ToString();
                }
                catch (System.Exception)
                {
                }
                return id;
            }
        }
        public SuperRun SuperRun { get => (SuperRun)base.getOwner(); }

        public FragmentGroup this[int index1]
        {
            get
            {
                if (this.Any())
                {
                    return observedFragmentGroups[index1];
                }
                return null;
            }
            set
            {
                observedFragmentGroups[index1] = value;
            }
        }

        /// <summary>
        /// Linear scan returning the first group whose channel matches, or null if none matches.
        /// </summary>
        public FragmentGroup findChannel(int channelId)
        {
            foreach (FragmentGroup item in observedFragmentGroups)
            {
                if (item.Meta.Channel == channelId)
                {
                    return item;
                }
            }
            return null;
        }

        public void addChannel(FragmentGroup channel)
        {
            this.observedFragmentGroups.Add(channel);
        }

        public void removeItem(AOwnedItem item)
        {
            observedFragmentGroups.Remove((FragmentGroup)item);
            observedFragmentGroups.Sort();
        }

        public IEnumerator<FragmentGroup> GetEnumerator()
        {
            return observedFragmentGroups.Cast<FragmentGroup>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override bool Invalid
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Releases PSMs in each group but keeps the groups themselves, so LoadMe can refill them
        /// later.
        /// </summary>
        public override void clearStorageItem()
        {
            foreach (FragmentGroup FG in this)
            {
                FG.clearStorageItem();
            }
        }

        public override CachedPrecursor getCachedPrecursor()
        {
            CachedPrecursor cachedPrecursor = new CachedPrecursor();
            // Groups whose PSMs are unloaded still get an empty cached group, so cached positions
            // stay aligned with this precursor's group indexes.
            foreach (FragmentGroup SC in this)
            {
                CachedFragmentGroup cachedFragmentGroup = new CachedFragmentGroup();
                List<PSM> psms = SC.getPSMsForCaching();
                if (psms != null)
                {
                    foreach (PSM psm in psms)
                    {
                        cachedFragmentGroup.addPSM(psm);
                    }
                }
                cachedPrecursor.addFragmentGroup(cachedFragmentGroup);
            }
            return cachedPrecursor;
        }

        public override long getID()
        {
            return this.ID;
        }

        /// <summary>
        /// Cached list i goes to group i, so the groups must be in the same order and at least as
        /// many as when the cache was built; extra cached lists make this[i] fail.
        /// </summary>
        public override void addPSMs(CachedPrecursor cachedPrecursor)
        {
            List<List<APSM>> aPSMs = cachedPrecursor.getPSMsForAllFragmentGroups();
            for (int i=0;i<aPSMs.Count;i++)
            {
                List<PSM> tmpPSM = aPSMs[i].Cast<PSM>().ToList();
                this[i].addPSMs(tmpPSM);
            }
        }

        public void setPrecursorValues()
        {
            // The counters are not reset first, so calling this again adds the target PSMs a
            // second time. Enumerating a group may trigger a load.
            foreach (var fG in this)
            {
                foreach (var psm in fG)
                {
                    // Keeps the maximum QScore: starting from NaN, scores 0.3, 0.5, 0.2 leave 0.5.
                    // This covers decoy PSMs as well as targets.
                    this.qscore = qscore > psm.QScore ? qscore : psm.QScore;
                    if (!psm.IsDecoy)
                    {
                        nrOfPSMs += 1;
                    }
                    else
                    {
                        isDecoy = true;
                    }
                }
            }
        }

        public double QScore { get => qscore; }

        public List<PSM> getPSMs()
        {
            // LoadMe looks only at the first group; AddRange throws if any group's getPSMs still
            // returns null.
            LoadMe();
            List<PSM> returnList = new List<PSM>();
            foreach (var fG in this)
            {
                returnList.AddRange(fG.getPSMs());
            }
            return returnList;
        }

        public string PICMIDCharge { get => PICMID + "." + Charge; }
        public int NrOfPSMs { [ReportableValue("PSMs", "NrOfPSMs", EnvironmentVariables.SoftwareVersionType.All, ReportableInterface.ReportFormat.PivotReport, false, ReportableInterface.ReportFormat.Both, ReportableInterface.ReportValueType.Concrete)] get => nrOfPSMs; }

        public override string ToString()
        {
            // Example output: Target [<PICMID><charge>];Within protein FDR]. PICMID and charge are
            // joined with no separator.
            return (this.IsDecoy ? "Decoy" : "Target")+ " [" +this.PICMID + this.Charge + "];"+(Meta.WithinProteinFDR?"Within protein FDR":"Out protein FDR")+"]";
        }

        public List<object> getChildren(ReportableConsumer consumer)
        {
            return this.ToList<object>();
        }

        public object getReportableParent()
        {
            return this.SuperRun;
        }

        public bool showInReport(ReportableConsumer consumer)
        {
            // For the to-string consumer, only QC peptides that are not decoys are shown.
            if (consumer.Equals(ReportableConsumer.TOSTRINGCONSUMER))
            {
                return this.Meta.IsQCPeptide && !this.IsDecoy;
            }
            else
            {
                return !this.Invalid;
            }
        }

        public bool isVisibleInCurrentVersion(int softwareVersion, ReportableConsumer consumer)
        {
            return true;
        }

        public bool allowGrouping(ReportableConsumer consumer)
        {
            return false;
        }

        public string getReportableContainerId(ReportableConsumer consumer)
        {
            return this.PICMIDCharge;
        }
        public Dictionary<string, string> getMetaInfo()
        {
            return null;
        }

        public void preApplyFilter(IValidateReportableFilter filters)
        {

        }
    }
    public class PrecursorMeta
    {
        private string strippedSequence;
        private string picmid;
        private string pmid;
        private UInt16 charge;

        /// <summary>
        /// Per-channel metadata, created on demand by getChannelMeta or addFragmentGroupMeta; each
        /// channel ID has at most one entry.
        /// </summary>
        private Dictionary<UInt16, FragmentGroupMeta> channelToFragmentMeta=new Dictionary<UInt16, FragmentGroupMeta>();
        private List<List<ProteomicsTools.TransferObjects.Interfaces.IProtein>> proteinsPerGroup;
        private List<AProteinGroup> proteinGroups;
        private bool withinproteinFDR = false;
        private bool isproteotypic = false;
        private bool isQCPeptide = false;
        public PrecursorMeta(string picmid, UInt16 charge)
        {
            this.picmid = picmid;
            this.charge = charge;
            this.proteinGroups = new List<AProteinGroup>();
        }

        /// <summary>
        /// Sets nothing: PICMID and charge keep default values, and proteinGroups stays null, so
        /// addPG, addPGs, getPGsID and IdPickerInferenceId's group loop need the other constructor.
        /// </summary>
        public PrecursorMeta(string PrecursorId)
        {
        }

        /// <summary>
        /// Returns the existing meta if there is one. Otherwise, when addNewIfNotFound is true, it
        /// creates and returns a new one; when false, it returns null.
        /// </summary>
        public FragmentGroupMeta getChannelMeta(UInt16 id, bool addNewIfNotFound)
        {
            FragmentGroupMeta tmpMeta = null;
            if (channelToFragmentMeta.TryGetValue(id, out tmpMeta))
            {
                return tmpMeta;
            }
            else if (addNewIfNotFound && tmpMeta == null)
            {
                this.addFragmentGroupMeta(id);
                return this.channelToFragmentMeta[id];
            }
            return null;
        }

        public void addFragmentGroupMeta(UInt16 id)
        {
            if (!this.channelToFragmentMeta.ContainsKey(id))
            {
                this.channelToFragmentMeta[id] = new FragmentGroupMeta(id);
            }
        }

        public string StrippedSequence { get => strippedSequence; set => strippedSequence = value; }
        public string PICMID { get => picmid;}
        public string PMID { get => pmid; set => pmid = value; }
        public ushort Charge { get => charge;  }
        public List<List<ProteomicsTools.TransferObjects.Interfaces.IProtein>> ProteinsPerGroup { get => proteinsPerGroup; set => proteinsPerGroup = value; }

        public void addPG(AProteinGroup pg)
        {
            this.proteinGroups.Add(pg);
        }
        public void addPGs(List<AProteinGroup> pgs)
        {
            this.proteinGroups.AddRange(pgs);
        }
        public List<AProteinGroup> ProteinGroups { get => proteinGroups;}

        public bool WithinProteinFDR { get => withinproteinFDR; set => withinproteinFDR = value; }
        public bool IsProteotypic { get => isproteotypic; set => isproteotypic = value; }
        public bool IsQCPeptide { get => isQCPeptide; set => isQCPeptide = value; }
        
        /// <summary>
        /// Two metas are equal when PICMID and charge match; sequence, protein groups and flags are
        /// ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(obj is PrecursorMeta)
            {
                PrecursorMeta prec = (PrecursorMeta)obj;
                if(this.PICMID == prec.PICMID && this.Charge == prec.Charge)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        public override string ToString()
        {
            return this.PICMID + this.Charge + ";" + (this.WithinProteinFDR ? "Within protein FDR" : "Out protein FDR");
        }

        /// <summary>
        /// Sorts PGIDs before joining with "|", so insertion order does not matter: B, A gives
        /// "A|B". An empty list gives "".
        /// </summary>
        public string getPGsID()
        {
            return string.Join("|", proteinGroups.Select(x => x.PGID).OrderBy(x => x).ToArray());
        }
    }


    public abstract class AProteinGroup:IEnumerable<ATargetProtein>
    {
        protected List<ATargetProtein> proteins;
        protected string id;
        protected double score = double.MinValue;
        /// <summary>
        /// Byte.MaxValue marks "nothing picked yet", and IsDecoy stays false until pick runs.
        /// </summary>
        protected byte indexPicked = Byte.MaxValue;
        public AProteinGroup(string id)
        {
            this.id = id;
            this.proteins = new List<ATargetProtein>();
        }
        public string InferenceId { get => id; }
        protected double Qvalue = double.MinValue;
        public void addProtein(ATargetProtein prot)
        {
            proteins.Add(prot);
        }

        public IEnumerator<ATargetProtein> GetEnumerator()
        {
            return this.proteins.Cast<ATargetProtein>().GetEnumerator();
            
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool IsDecoy {
            get { return indexPicked != Byte.MaxValue && this.proteins[indexPicked].IsDecoy; } }
        public double Score { get => score; }
        public string PGID { get => id;}
        public double QValue { get => Qvalue; set => Qvalue = value; }
        /// <summary>
        /// Each protein picks in parallel first. The group then takes the highest-scoring protein,
        /// and on equal scores a decoy wins, because true sorts above false in descending order.
        /// The proteins list must not be empty, or First throws. The position is stored as a byte,
        /// so positions above 254 cannot be told apart from the unpicked marker.
        /// </summary>
        public void pick()
        {
            System.Threading.Tasks.Parallel.ForEach(this.proteins, protein => protein.pick());
            var observations = proteins.Select((value, i) => new KeyValuePair<ATargetProtein, int>(value, i))
                .OrderByDescending(observation => observation.Key.Score)
                .ThenByDescending(obs => obs.Key.IsDecoy).ToList();
            indexPicked = (byte)observations.First().Value;
            score = observations.First().Key.Score;
        }

        public override string ToString()
        {
            return this.id +";"+ (IsDecoy ? "Decoy" : "Target") + ";" + this.Score + ";"+this.QValue;
        }
    }

    public class ProteinGroup:AProteinGroup
    {
        public ProteinGroup(string id) : base(id)
        {
        }

        /// <summary>
        /// Sorts by InferenceId and joins with ";": B, A gives "A;B". The caller's list is not
        /// reordered. An empty list makes Substring throw.
        /// </summary>
        public static string getPGID(List<IProtein> proteins)
        {
            string id = "";
            proteins = proteins.OrderBy(x => x.InferenceId).ToList();
            foreach (IProtein prot in proteins)
            {
                id = id + prot.InferenceId + ";";
            }
            return id.Substring(0, id.Length - 1);
        }

        /// <summary>
        /// Same as the overload above but prefixed with "D_": B, A gives "D_A;B". An empty list
        /// gives "D".
        /// </summary>
        public static string getPGID(List<IInferenceGroupingObject> proteins)
        {
            string id = "D_";
            proteins = proteins.OrderBy(x => x.InferenceId).ToList();
            foreach (IInferenceGroupingObject prot in proteins)
            {
                id = id + prot.InferenceId + ";";
            }
            return id.Substring(0, id.Length - 1);
        }

        public  void addProtein(Protein prot)
        {
            this.proteins.Add(prot);
        }

        public override string ToString()
        {
            return this.id + ";" + (IsDecoy ? "Decoy" : "Target") + ";" + this.Score + ";" + this.QValue;
        }
    }

    public abstract class AProtein: AOwnedItem
    {
        public abstract string InferenceId { get; set; }
        /// <summary>
        /// Keeps the maximum of the current score and each precursor QScore; it is not reset, so
        /// repeated calls keep the highest value seen. NaN QScores never replace the score, because
        /// the comparison with NaN is false.
        /// </summary>
        public void calculateScore(List<Precursor> precList)
        {
            foreach (Precursor prec in precList)
            {
                score = score < prec.QScore ? prec.QScore : score;
            }
        }
        public double Score { get => score; }
        protected double score = double.MinValue;
    }
}
