/*
 * Re-checks the annotated fragment ions of a run against the raw MS2 spectra. It first tries each
 * fragment's annotated charge, then higher charges up to the precursor charge. Spectra from every
 * precursor are gathered (apex only or all), sorted by scan number, and searched with decoys
 * skipped. A fragment found at some charge takes that peak's m/z and intensity, and its meta is
 * switched to one for the new charge. A fragment found at none is marked invalid. Counts of fixed
 * and unmatched fragments per precursor charge are logged on alpha-tier builds.
 */
namespace ProcessLayer.Pipeline.RunProcesses
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Genesis.TransferObjects;
	using Genesis.Utility;
	using ProteomicsTools.TransferObjects.SearchEngine.Modification;
	using FragLib.Inference;
	using ProcessLayer.SpectraSearch;
	using ProcessLayer.DAOProcesses;
	using ProteomicsTools.MSAlgorithms;
	using FragLib;
	using MessageLoggerNS;
    using GenesisEnvironmentUtil;
	using FragmentMeta = ProteomicsTools.TransferObjects.BasicObjects.FragmentMeta;

    public class DetectFragmentCharge : AbstractRunProcess
	{
		#region fields
		/// <summary>
		/// When true, only a fragment group's apex spectrum is checked. Groups without an apex
		/// spectrum still use all their spectra.
		/// </summary>
		private bool considerOnlyApexPSM;
		public static readonly double MASS_PROTON = 1.007276466812;
		
		public DetectFragmentCharge(bool considerOnlySignificantPSM)
		{
			considerOnlyApexPSM = considerOnlySignificantPSM;
        }

        internal override bool execute(ref LcRun run, int runNr)
        {
            // Without a valid raw file only a warning is logged and no fragment is changed.
            RawAccess raw = RawAccess.getRawAccess(run);
			FragmentFinder fragmentFinder = new FragmentFinder(Util.FRAGMENT_DELTA_MZ_PPM_TOLERANCE);
            if (raw != null && raw.IsValid)
            {
				int unmatched = 0, corrected = 0, totalCorrected = 0, matched = 0, total = 0, totalFragments = 0;
				List<MS2Spectra> ms2s = new List<MS2Spectra>();
                foreach (Precursor prec in run)
                {
                    foreach (FragmentGroup fGroup in prec)
                    {

						if (considerOnlyApexPSM && fGroup.ApexMs2Spectra != null)
							ms2s.Add(fGroup.ApexMs2Spectra);
						else
						{
							foreach (MS2Spectra ms2 in fGroup)
								ms2s.Add(ms2);
                        }
                       
                    }
                }

                // Sorting by scan number reads the spectra in file order.
                ms2s = ms2s.OrderBy(x => x.Ms2ScanNumber).ToList();
                // Keyed by precursor charge: fragments whose annotated charge found no peak but a
                // later charge did.
                Dictionary<int, int> precursorCorrected = new Dictionary<int, int>();
				// Despite its name, this counts every checked fragment per precursor charge and
				// serves as the total in the log.
				Dictionary<int, int> totalCorrectedPerCharge = new Dictionary<int, int>();
                for (int i = 0; i < ms2s.Count(); i++)
                {
                    MS2Spectra ms2 = ms2s.ElementAt(i);
					Precursor precursor = ms2.getParent().getParent();
					// Decoy spectra are skipped; the loop stops only on abort.
					if (abortProcess == true)
						break;
					if (precursor.IsDecoy)
						continue;
					// If no spectrum comes back, this spectrum's fragments are left untouched
					// rather than invalidated.
					double[,] spec = raw.getMS2Spectra(ms2.ScanEvent, ms2.Ms2ScanNumber);
					
					// Keys already searched in this spectrum. A second fragment with the same
					// type, position, loss and charge skips the search for that charge.
					HashSet<int> forjumbledTrial = new HashSet<int>();
					bool correct = false;
                    List<FragmentIon> fragments = ms2.getFragments();
                    for (int x = 0; x < fragments.Count; x++)
                    {
                        FragmentIon frag = fragments[x];
                        if (!frag.Invalid && spec != null)
                        {
							byte charge = frag.Meta.Charge;
							// Decremented so the loop's first increment tests the annotated charge
							// itself.
							charge--;

                            double mz = frag.MeasuredMZ;
							bool corr = false;
							MSDataPoint peaky = null;
							int trialMetaKey = (int)frag.Meta.Type << 3 | frag.Meta.Position << 8 | FragmentIon.lossTypeLookup[frag.Meta.LossType.Label];
							// The first pass always runs. Later passes continue while no peak is
							// found and the charge is below the precursor charge. Annotated charge
							// 1 with precursor charge 3 tries 1, 2, 3. An annotated charge at or
							// above the precursor charge is tried alone.
							while ((charge == frag.Meta.Charge - 1 ||charge < precursor.Charge) && peaky == null)
							{
								charge++;
                            
								int trialMetaKey2 = (trialMetaKey << 4) + charge;
								mz = ChangeCharge(frag.MeasuredMZ, frag.Meta.Charge, charge);

								{
									if (!forjumbledTrial.Contains(trialMetaKey2))
									{
										forjumbledTrial.Add(trialMetaKey2);
										peaky = fragmentFinder.getPeakIndex(new NearestPeakStrategy(true), spec, mz);
										// Marks that the annotated charge itself found no peak, so
										// a later match counts as a fix.
										if (peaky == null && charge == frag.Meta.Charge)
											corr = true;
									}
								}
							}
						

                            if (peaky == null)
                            {
                                // No peak at any tried charge invalidates the fragment.
                                frag.Invalid = true;
                                unmatched++;
                            }
                            else
                            {
								if (corr == true)
								{
									corrected++;
									if (precursorCorrected.ContainsKey((int) precursor.Charge))
										precursorCorrected[precursor.Charge]++;
									else
										precursorCorrected.Add((int) precursor.Charge, 1);
									correct = true;
								}
								frag.MeasuredMZ = (float)peaky.massMeassured;
								frag.Intensity = (float)peaky.intensity;

								// The fragment is moved to a shared meta for the matched charge.
								// An existing one is reused by id; otherwise one is created. A new
								// meta is registered in both static tables under the next
								// MetaCounter key so its MetaKey resolves.
								if (frag.Meta.Charge != charge)
								{
									string metaId = FragmentMeta.getFragmentMetaId(frag.Meta.Type + "", frag.Meta.Position + "", charge, frag.Meta.LossType.DeltaMass);

									FragmentMeta meta;
									if (FragmentIon.fragmentMetaDictionary.TryGetValue(metaId, out meta) == false)
									{
										meta = new FragmentMeta();
										FragmentIon.MetaCounter++;

										meta.Type = frag.Meta.Type;
										meta.LossType = frag.Meta.LossType;
										meta.Charge = charge;
										meta.Position = frag.Meta.Position;
										meta.Id = metaId;
										meta.MetaKey = FragmentIon.MetaCounter;
										FragmentIon.fragmentMetaDictionary.Add(metaId, meta);
										FragmentIon.fragmentMetaLookup[FragmentIon.MetaCounter] = meta;
										

									}
									frag.MetaKey = meta.MetaKey;
								}
                            }
							totalFragments++;
							if(totalCorrectedPerCharge.ContainsKey((int) precursor.Charge))
								totalCorrectedPerCharge[precursor.Charge]++;
							else
								totalCorrectedPerCharge.Add((int) precursor.Charge, 1);
							

                        }
                    }
                    // matched counts spectra with at least one fixed fragment; total counts every
                    // non-decoy spectrum reached.
                    if (correct)
                    {
                        matched++;
                        
                    }
                    
					total++;
                    
                }

				// Also reached after an abort break, so the raw file is closed either way.
				raw.close();
				if ((int) Util.SOFTWAREVERSION >= (int) Util.SoftwareAvailability.ALPHATIER)
				{

					MessageLogger.getInstance().logLine("Fragments - Unmatched: " + unmatched + "  Fixed: " + corrected + "  Total: " + totalFragments, ErrorLevel.VERBOSE, MessageType.FYI, null, run.getParent().getMessageChannel());
					foreach (KeyValuePair<int, int> val in totalCorrectedPerCharge)
					{
						int corr = 0;
						// A charge with no fixes leaves corr at 0.
						precursorCorrected.TryGetValue(val.Key, out corr);
						MessageLogger.getInstance().logLine("Precursor charge: " + val.Key + "  Fixed: " + corr + "  Total: " + val.Value, ErrorLevel.VERBOSE, MessageType.FYI, null, run.getParent().getMessageChannel());
					}
					MessageLogger.getInstance().logLine("Precursor Fixed: " + matched + "/ " + total, ErrorLevel.VERBOSE, MessageType.FYI, null, run.getParent().getMessageChannel());
				}
			}
            else
				MessageLogger.getInstance().logLine("Raw file not found: " + run.RawFileName, ErrorLevel.WARNING, MessageType.FYI, null, run.getParent().getMessageChannel());
            return !abortProcess;
        }

		/// <summary>
		/// Converts measured m/z to a mass using the current charge, then reapplies the new charge.
		/// Equal charges return the input unchanged.
		/// </summary>
		public double ChangeCharge(double mz, byte currentCharge, byte newCharge)
		{
			if (currentCharge != newCharge)
			{
				double mass = FragLib.PeptideMasses.getMass(mz, (ushort)currentCharge);
				double newMz = FragLib.PeptideMasses.applyCharge(mass, (ushort)newCharge);
				return newMz;
			}
			return mz;
		}
        

		public override void abort()
		{
			abortProcess = true;
		}

		public override string getName()
		{
			return "Searching For Fragment Ions in Spectra...";
		}

		public override bool allowBroadcast()
		{
            return (int)GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= -1;
			}

		#endregion
	}
}
