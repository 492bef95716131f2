/*
 * Experiment groups SuperRuns in an owned list and gives them a shared timestamped name, which is
 * used for the temp and output directories; construction with runs also creates a store manager
 * for each run. An experiment-wide dictionary of PrecursorMeta, keyed by precursor id and charge,
 * is filled on demand by getPrecursorMeta. The count properties read that dictionary for the
 * within-protein-FDR figures and walk each run's precursors for most of the others. Listeners
 * learn of lock and content changes through the two events. The stopwatch members need StartExp to
 * run before StopExp or TotalExecutionTime.
 */
using EnvironmentVariables;
using MessageLoggerNS;
using OwnedListLib;
using PropertiesManagerNS;
using ReportableInterface;
using ReportManager.ReportAttributes;
using SearchEngine_TransferObjects.CachingObjects;
using SearchEngineEnvironmentUtil;
using SearchEngineProcessLayer.Caching;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;


namespace SearchEngine_TransferObjects {
	/// <summary>An experiment is a collection of SuperRuns.</summary>
	[ReportableClass("Experiment Report", "Experiment", typeof(Experiment), typeof(SuperRun), 0, "REPORTVIEW_ICO", true)]
	public class Experiment : IOwner, IEnumerable<SuperRun>, IReportable {
		private string name; //experiment name
		private string dateTimeStamp; //timestamp of creation time
		public OwnedList<Experiment, SuperRun> runs; //list of all SuperRuns that belong to this experiment
		/// <summary>
		/// Taken from the static instances counter, which every constructor increments.
		/// </summary>
		private readonly long id; //simple experiment ID (counter)
		private static long instances;
		private bool active; //is experiment yet to be executed, or queued to be?
		private bool locked; //is experiment currently executing?
		private bool isBenchmark;
		/// <summary>
		/// Set by Abort and never reset, so an aborted experiment stays aborted.
		/// </summary>
		private bool aborted = false; //semaphore to gracefully cancel processing (as much as possible)
		private Stopwatch sw; //stopwatch to measure execution times
		public PSMBucketTree psmBucketTree;
		public PropertiesManagerNS.AbstractPropertiesProfile speclibProfile { get; set; }

		public event ExperimentLockChangedHandler ExperimentLockChanged;
		public event ExperimentChangedEventHandler ExperimentChanged;

		/// <summary>
		/// Stays -1 only until the parameterless constructor fetches a logger channel, which every
		/// construction path runs.
		/// </summary>
		int channel = -1;
		private double execTimePSMFDR;
		private double execTimeProteinFDR;

		private double execTimeProteinInference;
		private double execTimeLibraryGeneration;
		private double peakWSMem;

		public bool reportColumnChanged = true;

		/// <summary>
		/// Keyed as PrecursorId + "." + charge, so precursor "P1" at charge 2 is stored under
		/// "P1.2"; entries are only added, never removed.
		/// </summary>
		public Dictionary<string, PrecursorMeta> ExperimentWidePrecursorMeta = new Dictionary<string, PrecursorMeta>();


		public AStratificationStrategy stratStrategy = new LengthModificationLevelStrategy();

		/// <summary>
		/// Chains to the parameterless constructor, so runs, id and channel already exist when this
		/// body starts.
		/// </summary>
		public Experiment(string name, List<SuperRun> runs, PropertiesManagerNS.AbstractPropertiesProfile speclibProfile = null) : this() {

			// Has no effect here, because the chained constructor already created the list.
			init();

			// Overwrites the timestamp set by init, so ExperimentDateName reflects this moment.
			this.dateTimeStamp = EnvironmentVariables.Util.getTimeStampString();
			this.name = name;
			// The chained constructor already took one number, so this path uses two: on a fresh
			// counter the id ends up as 2, not 1.
			this.id = ++instances;
			this.active = true;

			this.runs.AddRange(runs);

			// Both calls need ExperimentDateName, so they must come after the timestamp and name
			// are set; their results are not kept.
			SearchEngineEnvironmentUtil.Util.getTempDir(ExperimentDateName);
			SearchEngineEnvironmentUtil.Util.getOutputDir(ExperimentDateName);

			// Enumerating this walks the runs list, so each added run gets its own store manager.
			foreach (SuperRun run in this) {
				StoreManager.CreateStoreManager(run);
			}

			this.speclibProfile = speclibProfile;
		}

		public Experiment() {
			init();
			id = ++instances;
			channel = MessageLogger.getNewChannel();
		}


		/// <summary>
		/// Acts only while runs is null, so a second call neither replaces the list nor restamps
		/// the time.
		/// </summary>
		public void init() {
			if (this.runs == null) {
				runs = new OwnedList<Experiment, SuperRun>(this);
				dateTimeStamp = EnvironmentVariables.Util.getTimeStampString();
			}
		}

		//stats
		public void StartExp() {
			//start measuring time
			sw = Stopwatch.StartNew();
		}

		/// <summary>
		/// Throws if StartExp was never called, because sw is still null.
		/// </summary>
		public void StopExp() {
			//stop measuring time
			sw.Stop();
		}

		public void Abort() {
			aborted = true;
		}

		public bool Aborted {
			get {
				return aborted;
			}
		}


		/// <summary>
		/// Null runs are ignored rather than added.
		/// </summary>
		public void addRun(SuperRun run) {
			if (run != null) {
				runs.Add(run);
			}
		}

		public string ExperimentName {
			[ReportableValue("Experiment", "ExperimentName", EnvironmentVariables.SoftwareVersionType.All, ReportableInterface.ReportFormat.All, false, ReportableInterface.ReportFormat.Both, ReportableInterface.ReportValueType.Metadata)]
			get {
				return name;
			}
		}

		public string ExperimentDateName {
			get {
				// A timestamp T and name "exp1" give "T_exp1".
				return dateTimeStamp + "_" + name;
			}
		}


		public string ExperimentDateTime {
			get {
				return "" + dateTimeStamp;
			}
		}


		/// <summary>
		/// Returns -1 after clearAll has dropped the list, which tells it apart from an empty
		/// experiment (0).
		/// </summary>
		public int Count {
			get {
				if (runs != null)
					return runs.Count;
				else
					return -1;
			}
		}


		public void setChannel(int channel) {
			this.channel = channel;
		}


		public int getChannel() {
			return channel;
		}


		/// <summary>
		/// Raises the event on every call, even when the value is unchanged.
		/// </summary>
		public void setLock(bool value) {
			locked = value;
			OnExperimentLockChanged(this, new ExperimentLockChangedEventArgs(locked));
		}


		public void triggerExperimentChangedEvent() {
			onExperimentChanged(this, new ExperimentChangedEventArgs());
		}

		/// <summary>
		/// The sender argument is ignored; listeners always receive this experiment.
		/// </summary>
		protected void onExperimentChanged(object sender, ExperimentChangedEventArgs data) {
			ExperimentChanged?.Invoke(this, data);
		}

		protected void OnExperimentLockChanged(object sender, ExperimentLockChangedEventArgs data) {
			ExperimentLockChanged?.Invoke(this, data);
		}


		public IEnumerator<SuperRun> GetEnumerator() {
			foreach (var r in runs)
				yield return r;
		}



		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}


		/// <summary>
		/// The item must be a SuperRun or the cast throws; the remaining runs are re-sorted
		/// afterwards.
		/// </summary>
		public void removeItem(AOwnedItem item) {
			runs.Remove((SuperRun)item);
			runs.Sort();
		}



		/// <summary>
		/// Handlers are detached first, then each run clears itself, then the list is dropped;
		/// members that read runs need it non-null afterwards.
		/// </summary>
		public void clearAll() {
			this.ExperimentChanged = null;
			this.ExperimentLockChanged = null;


			foreach (SuperRun run in this) {
				run.clearAll();
			}

			this.runs = null;
		}


		public SuperRun this[int index1] {
			get { return runs[index1]; }
			set { runs[index1] = value; }
		}

		public int IndexOf(SuperRun run) {
			return runs.IndexOf(run);
		}


		// PrecursorMeta objects for all precursors across the experiment
		public PrecursorMeta getPrecursorMeta(string PrecursorId, byte charge) {
			// Precursor "P1" with charge 3 looks up "P1.3"; a miss creates and stores a new meta,
			// so repeated calls return the same instance.
			string key = PrecursorId + "." + charge;
			PrecursorMeta meta;

			if (!ExperimentWidePrecursorMeta.TryGetValue(key, out meta)) {
				meta = new PrecursorMeta(PrecursorId, charge);
				ExperimentWidePrecursorMeta.Add(key, meta);
			}

			return meta;
		}


		#region Stats and Reporting
		private long nrOfPSMs(bool withinProteinFDR) {
			long result = 0;
			// Sums each run's own count, so a PSM is counted once per run that holds it.
			foreach (SuperRun run in this) {
				result += run.nrOfPSMs(withinProteinFDR);
			}

			return result;
		}

		public long PSMSWithinProteinFDR {
			get {
				return nrOfPSMs(true);
			}
		}


		public long PSMSWithoutProteinFDR {
			get {
				return nrOfPSMs(false);
			}
		}


		private long NrOfPrecursors(bool withinProteinFDR) {
			// for each precursor charge state is reported (PrecursorId.Charge)
			if (withinProteinFDR) {
				// Dictionary keys are unique, so every kept entry is a distinct precursor/charge;
				// the first protein group decides decoy status and must exist.
				List<PrecursorMeta> precursors = new List<PrecursorMeta>();

				foreach (PrecursorMeta meta in ExperimentWidePrecursorMeta.Values) {
					if (meta.WithinProteinFDR && !meta.ProteinGroups[0].IsDecoy) {
						precursors.Add(meta);
					}
				}

				return precursors.Count;
			}
			else {
				// The HashSet collapses a meta shared by several runs, so a precursor seen in two
				// runs counts once; metas outside protein FDR are included.
				HashSet<PrecursorMeta> precursors = new HashSet<PrecursorMeta>();

				foreach (SuperRun run in this) {
					// the meta is needed to check if within protein FDR level
					foreach (Precursor prec in run.getPrecursors()) {
						if (!prec.IsDecoy)
							precursors.Add(prec.Meta);
					}
				}

				return precursors.Count;
			}
		}


		public long PrecursorsWithinProteinFDR {
			get {
				return NrOfPrecursors(true);
			}
		}


		public long PrecursorsWithoutProteinFDR {
			get {
				return NrOfPrecursors(false);
			}
		}


		private long NrOfModifiedSequences(bool withinProteinFDR) {
			// for each modified sequence charge state and variable modifications are reported (PICMID)
			if (withinProteinFDR) {
				// Several precursor/charge entries can share one PICMID, so the set counts each
				// PICMID only once.
				HashSet<string> precursors = new HashSet<string>();

				foreach (KeyValuePair<string, PrecursorMeta> kv in ExperimentWidePrecursorMeta) {
					if (kv.Value.WithinProteinFDR && !kv.Value.ProteinGroups[0].IsDecoy) {
						precursors.Add(kv.Value.PICMID);
					}
				}

				return precursors.Count;
			}
			else {
				HashSet<string> precursors = new HashSet<string>();

				foreach (SuperRun run in this) {
					foreach (Precursor prec in run.getPrecursors()) {
						if (!prec.IsDecoy)
							precursors.Add(prec.PICMID);
					}
				}

				return precursors.Count;
			}
		}


		public long PICMIDWithinProteinFDR {
			get {
				return NrOfModifiedSequences(true);
			}
		}


		public long PICMIDWithoutProteinFDR {
			get {
				return NrOfModifiedSequences(false);
			}
		}


		public Dictionary<string, List<Precursor>> groupPrecursorsByStrippedSequence(bool withinProteinFDR, bool alsoGetDecoys = false) {
			// groups the precursors by their stripped sequence ("naked" amino acid sequence)
			Dictionary<string, List<Precursor>> sequenceGroups = new Dictionary<string, List<Precursor>>();

			foreach (SuperRun run in this) {
				// Aborted runs are skipped here, unlike the precursor and PICMID counts.
				if (!run.Aborted) {
					foreach (Precursor prec in run.getPrecursors()) {
						if (!alsoGetDecoys && prec.IsDecoy) continue;

						// With withinProteinFDR, a precursor is kept only if its meta passes
						// protein FDR and its first protein group is a target; without it, every
						// precursor that got past the decoy check is kept.
						if ((withinProteinFDR && prec.Meta.WithinProteinFDR && !prec.Meta.ProteinGroups[0].IsDecoy) || !withinProteinFDR) {
							List<Precursor> precsOfSequence;

							if (!sequenceGroups.TryGetValue(prec.StrippedSequence, out precsOfSequence)) {
								precsOfSequence = new List<Precursor>();
								sequenceGroups.Add(prec.StrippedSequence, precsOfSequence);
							}

							precsOfSequence.Add(prec);
						}
					}
				}
			}
			return sequenceGroups;
		}


		public int StrippedSequencesWithinProteinFDR {
			get {
				// The group count equals the number of distinct stripped sequences.
				return groupPrecursorsByStrippedSequence(true).Count;
			}
		}


		public int StrippedSequencesWithoutProteinFDR {
			get {
				return groupPrecursorsByStrippedSequence(false).Count;
			}
		}


		private int NrOfProteins(bool withinProteinFDR) {
			HashSet<ATargetProtein> proteins = new HashSet<ATargetProtein>();

			// Within FDR, proteins come only from target groups of passing metas.
			if (withinProteinFDR) {
				foreach (PrecursorMeta meta in ExperimentWidePrecursorMeta.Values) {
					if (meta.WithinProteinFDR) {
						foreach (AProteinGroup group in meta.ProteinGroups) {
							if (!group.IsDecoy) {
								foreach (ATargetProtein protein in group) {
									proteins.Add(protein);
								}
							}
						}
					}
				}
			}
			else {
				// Without FDR, every group is included, decoy groups too, and only the dictionary
				// is read, not the runs.
				foreach (PrecursorMeta meta in ExperimentWidePrecursorMeta.Values) {
					foreach (AProteinGroup group in meta.ProteinGroups) {
						foreach (ATargetProtein protein in group) {
							proteins.Add(protein);
						}
					}
				}
			}

			return proteins.Count;
		}


		public int NrOfProteinsWithinProteinFDR {
			get {
				return NrOfProteins(true);
			}
		}


		public int NrOfProteinsWithoutProteinFDR {
			get {
				return NrOfProteins(false);
			}
		}


		private int NrOfProteinGroups(bool withinProteinFDR) {
			HashSet<AProteinGroup> proteinGroups = new HashSet<AProteinGroup>();

			if (withinProteinFDR) {
				foreach (PrecursorMeta meta in ExperimentWidePrecursorMeta.Values) {
					if (meta.WithinProteinFDR) {
						foreach (AProteinGroup group in meta.ProteinGroups) {
							if (!group.IsDecoy)
								proteinGroups.Add(group);
						}
					}
				}
			}
			else {
				foreach (PrecursorMeta meta in ExperimentWidePrecursorMeta.Values) {
					foreach (AProteinGroup group in meta.ProteinGroups) {
						proteinGroups.Add(group);
					}
				}
			}
			// Groups reached from several metas are counted once through the HashSet.
			return proteinGroups.Count;
		}


		public int NrOfProteinGroupsWithinProteinFDR {
			get {
				return NrOfProteinGroups(true);
			}
		}


		public int NrOfProteinGroupsWithoutProteinFDR {
			get {
				return NrOfProteinGroups(false);
			}
		}


		public int getMaxNrOfSearches() {
			// LINQ Max throws on an empty sequence, so this needs at least one run.
			return runs.Select(x => x.nrOfSearches).Max<int>();
		}


		// execution time measurement
		public double ExecutionTimePSMFDR {
			get {
				return execTimePSMFDR;
			}
			set {
				execTimePSMFDR = value;
			}
		}
		public double ExecutionTimeProteinInference {
			get {
				return execTimeProteinInference;
			}
			set {
				execTimeProteinInference = value;
			}
		}
		public double ExecutionTimeProteinFDR {
			get {
				return execTimeProteinFDR;
			}
			set {
				execTimeProteinFDR = value;
			}
		}

		public double ExecutionTimeLibraryGeneration {
			get {
				return execTimeLibraryGeneration;
			}
			set {
				execTimeLibraryGeneration = value;
			}
		}

		public double ExecutionTimeQcDataGeneration {
			get {
				double totalTime = 0;

				// Sums each run's QC calculation time; the result is 0 when there are no runs.
				foreach (SuperRun run in this) {
					totalTime += run.ExecutionTimeQCCalculations;
				}

				return totalTime;
			}
		}

		public double TotalExecutionTime {
			get {
				// Reports 0 while timing is still running; once stopped it gives elapsed minutes,
				// e.g. 90 seconds yields 1.5.
				if (sw.IsRunning) return 0;
				return sw.Elapsed.TotalMinutes;
			}
		}


		public double PeakWorkingSetMemory {
			get {
				return peakWSMem;
			}
			set {
				peakWSMem = value;
			}
		}


		#endregion

		public bool IsBenchmark {
			get {
				return isBenchmark;
			}
			set {
				isBenchmark = value;
			}
		}

		public bool GenerateSpeclib { get; set; } = false;


		public bool isLocked() {
			return locked;
		}

		public List<object> getChildren(ReportableConsumer consumer) {
			// The report children are the runs, in list order.
			return this.ToList<object>();
		}

		public object getReportableParent() {
			return null;
		}

		public bool showInReport(ReportableConsumer consumer) {
			return true;
		}

		public bool isVisibleInCurrentVersion(int softwareVersion, ReportableConsumer consumer) {
			return true;
		}

		public bool allowGrouping(ReportableConsumer consumer) {
			return false;
		}

		public string getReportableContainerId(ReportableConsumer consumer) {
			// Only the user interface gets a container id, the experiment name; other consumers
			// get null.
			if (consumer == ReportableConsumer.USER_INTERFACE) return this.ExperimentName;
			return null;
		}

		public Dictionary<string, string> getMetaInfo() {
			return null;
		}

		public void preApplyFilter(IValidateReportableFilter filters) {

		}
	}
}
