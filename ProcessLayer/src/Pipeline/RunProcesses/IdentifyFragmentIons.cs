/*
 * Annotates fragment ions in every MS2 spectrum of a run. First it maps each modification title to
 * its neutral-loss types. Then it walks the spectra in scan order, skipping decoy and invalid
 * precursors, and generates theoretical precursor, b and y ions. These carry the common losses
 * plus the losses of modifications the fragment group contains. It reads each spectrum, centroids
 * it when it is in profile mode, and passes ions and peaks to a priority-based spectra search.
 * Failures are logged per spectrum and invalidate the precursor; the raw file is then closed and
 * the run cached.
 */
namespace ProcessLayer.Pipeline.RunProcesses
{
	using DataLayer.MaxQuantDAO;
	using FragLib;
	using FragLib.Fragments;
	using FragLib.TransferObjects;
	using Genesis.TransferObjects;
	using Genesis.Utility;
	using ProcessLayer.DataPost;
	using ProcessLayer.DAOProcesses;
	using ProcessLayer.SpectraSearch;
	using ProteomicsTools.TransferObjects.SearchEngine.Modification;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using MessageLoggerNS;
	using ProteomicsTools.MSAlgorithms;
	using ProteomicsTools.Molecule;
	using ProteomicsTools.SpeclibCaching;
	using FragmentIon = ProteomicsTools.Molecule.FragmentIon;

	public class IdentifyFragmentIons : AbstractRunProcess
	{
		internal override bool execute(ref LcRun run, int runNr)
		{
			// Common loss types applied to every spectrum.
			List<LossType> retval = CommonFragmentLossTypesFactory.getInstance().getCommonLossTypes().ToList();
			// Modification title to the loss types built from its neutral losses; one list per
			// title.
			Dictionary<string, List<LossType>> allMods = new Dictionary<string, List<LossType>>();
			foreach (ModificationObject mod in run.getParent().getAllModifications())
			{
				foreach (ModificationNeutralLossType lossType in mod.getAllNeutralLossTypes())
				{
					LossType lt = CommonFragmentLossTypesFactory.getInstance().getNewLossType(lossType.TotalChemicalFormulaString);
					List<LossType> lossTypes;
					if (!allMods.TryGetValue(mod.Title, out lossTypes))
					{
						lossTypes = new List<LossType>();
						allMods[mod.Title] = lossTypes;
					}
					lossTypes.Add(lt);

				}
			}
			RawAccess spectrumFileAccess = RawAccess.getRawAccess(run);
			{
				List<MS2Spectra> ms2s = new List<MS2Spectra>();
				foreach (Precursor prec in run)
				{
					foreach (FragmentGroup fGroup in prec)
					{
						foreach (MS2Spectra ms2 in fGroup)
							ms2s.Add(ms2);
					}
				}

				ms2s = ms2s.OrderBy(x => x.Ms2ScanNumber).ToList();
				// Read once per run and shared by the centroider and the search.
				double BackgroundIntensity = spectrumFileAccess.getBackgroundNoiseLevel(false);
				AnnotateFragmentIons akg = new AnnotateFragmentIons();
				foreach (MS2Spectra ms2 in ms2s)
				{
					Precursor precursor = ms2.getParent().getParent();
					FragmentGroup FragGroup = ms2.getParent();
					try
					{
						// continue rather than break, so after an abort the remaining spectra are
						// skipped but the file is still closed and the run cached.
						if (abortProcess == true || precursor.IsDecoy || precursor.Invalid)
							continue;


						List<FragmentIon> fragments = new List<FragmentIon>();

						Fragmentation fp = new Fragmentation();

						List<FragmentIon> newFragments = new List<FragmentIon>();


						if (fragments.Count > 0)
							newFragments = fp.getFragments(FragGroup.CanonicalMoleculeID, ref fragments);
						else
						{
							// Keyed by loss label, so a loss shared by several modifications on
							// the group is added once.
							Dictionary<string, LossType> lossDict = new Dictionary<string, LossType>();
							//find spectra legit losses
							foreach (KeyValuePair<string, List<LossType>> modNames in allMods)
							{
								if (FragGroup.containsModification(modNames.Key))
								{
									for (int i = 0; i < modNames.Value.Count; i++)
										lossDict[modNames.Value[i].Label] = modNames.Value[i];
								}
								
							}
							//Adding any necessary losses, e.g. phospho/mono-methyl or generic modifications (common/variable)
							List<LossType> spectrumLossTypes = new List<LossType>(retval);
							spectrumLossTypes.AddRange(lossDict.Values.ToList());
							FragmentationOptions fopts = new FragmentationOptions(new HashSet<IonTypes>() { IonTypes.Precursor, IonTypes.Y, IonTypes.B }, spectrumLossTypes.ToArray(), 100, double.MaxValue, precursor.StrippedSequence.Length - 1, false);
							// Theoretical ions are generated for the precursor's charge.
							newFragments = fp.getFragments(FragGroup.CanonicalMoleculeID, (int)precursor.Charge, fopts);
						}

						double[,] ms2Spectra = spectrumFileAccess.getMS2Spectra(ms2.ScanEvent, ms2.Ms2ScanNumber);
						bool isCentroided = spectrumFileAccess.isCentroidedScan(ms2.Ms2ScanNumber);

						newFragments.Sort();

						// A non-MS2 scan invalidates only this spectrum, while a missing spectrum
						// invalidates the whole precursor.
						if (spectrumFileAccess.isMS2Scan(ms2.Ms2ScanNumber) == false)
						{
							ms2.Invalid = true;
							continue;
						}
						if (ms2Spectra == null)
						{
							precursor.Invalid = true;
							continue;
						}
						PriorityBasedSpectraSearch pbss = new PriorityBasedSpectraSearch();
						List<MSPeak> profiledPeaks = new List<MSPeak>();
						if (!isCentroided)
						{
							// Profile data is centroided with the run's background level before
							// searching.
							DoubleMSPeakDetector centroider = new DoubleMSPeakDetector(40, BackgroundIntensity);
							profiledPeaks = centroider.detect(ms2Spectra);
						}
						else
						{
							// Centroided data is used as is: column i gives one peak, with m/z
							// from row 0 and intensity from row 1. A 2×3 array yields three peaks.
							for (int i = 0; i < ms2Spectra.GetLength(1); i++)
								profiledPeaks.Add(new MSPeak((float)ms2Spectra[0, i], (float)ms2Spectra[0, i], (float)ms2Spectra[1, i], i, (float)ms2Spectra[0, i]));
						}
						pbss.search(ms2, BackgroundIntensity, ref newFragments, ref profiledPeaks);
					}
					catch (Exception ex)
					{
						// The error is logged as a warning and the precursor invalidated; the loop
						// moves on to the next spectrum.
						MessageLoggerNS.MessageLogger.getInstance().logLine(ex.Message, ErrorLevel.WARNING, MessageType.FYI, ex, run.getParent().getMessageChannel());
						precursor.Invalid = true;
						
					}
				}
				spectrumFileAccess.close();
				run.toCache(true);
				// Returns true even when aborted, unlike the other run processes here.
				return true;
			}
		}

		public override void abort()
		{
			abortProcess = true;
		}

		public override string getName()
		{
			return "Searching Fragment Ions in Spectra...";
		}

		public override bool allowBroadcast()
		{
			return false;
		}
	}
}
