/*
 * Re-checks each annotated fragment ion against the raw MS2 peaks of its spectrum. An ion not
 * found at its annotated charge is moved to a higher charge, and it is invalidated when no charge
 * up to the precursor charge matches. For each non-aborted run, the step loads the cache, opens
 * the raw file, sets GradientLength and gathers MS2 spectra in scan order. For every spectrum it
 * runs the charge search, rewrites matched ions' m/z, intensity and meta, and then resolves ions
 * that landed on nearly the same m/z with checkPriority. Counts are logged, the run is written
 * back to cache, and new charge metas are added to static dictionaries on FragmentIon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProcessLayer.Chromatography.PSM;
using ProcessLayer.SpectraSearch;
using ProteomicsTools.WorkFlow;
using Genesis.TransferObjects;
using FragLib.TransferObjects;
using ProcessLayer.AnalysisProperties;
using ProcessLayer.DAOProcesses;
using ProteomicsTools.TransferObjects.BasicObjects;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class DetectFragmentCharge : AbstractExperimentProcess
    {
        /// <summary>
        /// Set by abort(). It is checked between runs and between spectra, so an abort lets the
        /// current spectrum finish its ion loop.
        /// </summary>
        private bool abortProcess = false;
        public readonly static double MASS_PROTON = 1.007276466812;
        /// <summary>
        /// A lower value wins in checkPriority; ion types missing from this table get 0 through
        /// TryGetValue and so beat Y ions.
        /// </summary>
        private static Dictionary<IonTypes, int> ionTypePriorityValue = new Dictionary<IonTypes, int>()
                                                                            {
                                                                                {IonTypes.Y, 1},
                                                                                {IonTypes.B, 2},
                                                                                {IonTypes.DUMMY_ION, 3},
                                                                            };
        private static Dictionary<CommonLossTypes, int> lossTypePriorityValue = new Dictionary<CommonLossTypes, int>()
                                                                            {
                                                                                {CommonLossTypes.None, 1},
                                                                                {CommonLossTypes.H2O, 2},
                                                                                {CommonLossTypes.NH3, 3},
                                                                                {CommonLossTypes.HPO3, 4},
                                                                            };
        internal override void execute(ref Genesis.TransferObjects.Experiment e)
        {
            // Read once, from the first run's parent profile, and applied to every run; when true,
            // only apex spectra are searched.
            var useOnlyApexPSM = (e[0].getParent().AnalysisProfile as AnalysisPropertiesProfile).getUseOnlyApexPSM();
            // Advances only for runs that are searched, and also sets how often FlushFullGC is
            // called at the end of the loop.
            int counter = 1;
            try
            {
                foreach (Genesis.TransferObjects.LcRun lcRun in e)
                {
                    // Aborted runs, and every run after abort() is called, are skipped without
                    // loading or writing their cache.
                    if (lcRun.Abort || this.abortProcess) continue;
                    lcRun.loadCache();

                    MessageLoggerNS.MessageLogger.getInstance().logLine("Searching Run " + counter++ + " of " + e.Count, MessageLoggerNS.ErrorLevel.INFO, MessageLoggerNS.MessageType.CONSOLE, null, e.getMessageChannel());
                    // raw file
                    RawAccess raw = RawAccess.getRawAccess(lcRun);
                    FragmentFinder fragmentFinder = new FragmentFinder(GenesisEnvironmentUtil.Util.FRAGMENT_DELTA_MZ_PPM_TOLERANCE);

                    if (raw != null && raw.IsValid)
                    {
                        // Set only when the raw file is valid; the peak capacity step skips runs
                        // whose GradientLength is NaN.
                        lcRun.GradientLength = raw.getGradientLength();
                        int unmatchedFragments = 0;
                        int precursorsContainingFixedFragment = 0;
                        int totalpresursors = 0;
                        int fixedFragments = 0;
                        int totalFragments = 0;
                        List<MS2Spectra> ms2Spectra = new List<MS2Spectra>();
                        // Collects spectra from all precursors, including decoys and invalid ones,
                        // which are filtered out per spectrum below.
                        foreach (Precursor p in lcRun)
                        {
                            foreach (FragmentGroup fs in p)
                            {
                                foreach (MS2Spectra spectrum in fs)
                                {
                                    if (useOnlyApexPSM == false || spectrum.IsApex)
                                    {
                                        ms2Spectra.Add(spectrum);
                                    }
                                }
                            }
                        }

                        // Sorting by Ms2ScanNumber makes the raw reads below proceed in ascending
                        // scan order rather than precursor order.
                        ms2Spectra = ms2Spectra.OrderBy(x => x.Ms2ScanNumber).ToList();
                        raw.getBackgroundNoiseLevel(false);
                        var fragmentIonsFixedByPrecursorCharge = new Dictionary<int, int>();//charge <fixedCount>
                        var fragmentIonsTotalByPrecursorCharge = new Dictionary<int, int>();//charge <totalCount>
                        for (int i = 0; i < ms2Spectra.Count() && !abortProcess; i++)
                        {
                            MS2Spectra spectrum = ms2Spectra[i];
                            Precursor precursor = spectrum.getParent().getParent();
                            // Spectra of decoy or invalid precursors are skipped entirely: their
                            // ions stay as they are and the spectrum adds nothing to any count.
                            if (abortProcess || precursor.IsDecoy || precursor.Invalid)
                            {
                                continue;
                            }

                            // When this peak array is null, every ion of the spectrum is skipped
                            // below, stays valid and is left out of the totals.
                            double[,] ms2SpectraArr = raw.getMS2Spectra(spectrum.ScanEvent, spectrum.Ms2ScanNumber);

                            // Holds the (ion, charge) keys already searched in this spectrum, so a
                            // repeated annotation is not looked up twice at the same charge.
                            var fragmentChargeHT = new HashSet<Int32>();
                            int intChargeFixCounter = 0;//if one frafgment is fixed -> increment
                            List<FragmentIon> fragments = new List<FragmentIon>();
                            // A failure to read fragments is logged and the spectrum continues
                            // with an empty list; it still counts toward totalpresursors.
                            try
                            {
                               fragments = spectrum.getFragments();
                            }
                            catch (Exception ex)
                            {
                                MessageLoggerNS.MessageLogger.getInstance().logLine(ex.Message, MessageLoggerNS.ErrorLevel.ERROR, MessageLoggerNS.MessageType.CONSOLE, ex, e.getMessageChannel());
                            }
                            // Groups the ions that matched a peak by their new measured m/z,
                            // rounded to an integer, for the overlap check after the ion loop.
                            var unmatchedIons = new Dictionary<Int32, List<FragmentIon>>();
                            for (int j = 0; j < fragments.Count(); j++)
                            {
                                FragmentIon ion = fragments[j];
                                if (ion.Invalid || ms2SpectraArr == null)
                                {
                                    continue;
                                }

                                // Starts one below the annotated charge, so the first pass of the
                                // while loop tries the annotated charge itself.
                                byte charge = ion.Meta.Charge;
                                charge--;
                                double mzChanged = ion.MeasuredMZ;
                                bool chargeFixed = false;
                                MSDataPoint dataPoint = null;

                                // Packs ion type, position and the loss-type lookup number into
                                // one int; adding the charge below forms the fragmentChargeHT key.
                                // For example, type 1, position 5 and loss 2 give 8 | 1280 | 2 =
                                // 1290; shifting left by 4 gives 20640, and charge 2 makes 20642.
                                int ionHashTypeValue = ((int)ion.Meta.Type << 3) | ((int)ion.Meta.Position << 8) |
                                                       FragmentIon.lossTypeLookup[ion.Meta.LossType.Label];

                                // Tries the annotated charge first, then each higher charge up to
                                // the precursor charge, stopping at the first peak found. For
                                // example, a 1+ ion of a 3+ precursor is tried at 1, 2 and 3.
                                while ((charge == ion.Meta.Charge - 1 || charge < precursor.Charge) && dataPoint == null)
                                {
                                    charge++;
                                    int ionHashCode = (ionHashTypeValue << 4) + charge;
                                    mzChanged = ChangeCharge(ion.MeasuredMZ, ion.Meta.Charge, charge);
                                    // A key already tried in this spectrum is skipped without a
                                    // lookup; dataPoint stays null, so the loop moves on to the
                                    // next charge.
                                    if (fragmentChargeHT.Contains(ionHashCode))
                                    {

                                        continue;
                                    }
                                    fragmentChargeHT.Add(ionHashCode);
                                    
                                    dataPoint = fragmentFinder.getPeakIndex(new NearestPeakStrategy(), ms2SpectraArr, mzChanged);
                                    // chargeFixed records that the annotated charge missed; it
                                    // counts as a fix only if a later charge then finds a peak.
                                    if (dataPoint == null && charge == ion.Meta.Charge)
                                    {
                                        chargeFixed = true;
                                    }
                                }

                                // fixed?
                                if (dataPoint == null)
                                {
                                    // No charge matched, so the ion is invalidated and counted as
                                    // unmatched; it is still counted in the totals below.
                                    ion.Invalid = true;
                                    unmatchedFragments++;
                                }
                                else
                                {
                                    if (chargeFixed)
                                    {
                                        fixedFragments++;
                                        if (fragmentIonsFixedByPrecursorCharge.ContainsKey(precursor.Charge))
                                        {
                                            fragmentIonsFixedByPrecursorCharge[precursor.Charge]++;
                                        }
                                        else
                                        {
                                            fragmentIonsFixedByPrecursorCharge.Add(precursor.Charge, 1);
                                        }
                                        // Marks this spectrum as holding at least one
                                        // charge-changed ion, for the precursor fixed count.
                                        intChargeFixCounter = 1;
                                    }

                                    List<FragmentIon> fragmentIons = null;
                                    // Rounded from the matched peak's m/z, so ions matched to the
                                    // same peak always fall in the same group.
                                    int massLabel = (int)Math.Round(dataPoint.massMeassured);
                                    if (!unmatchedIons.TryGetValue(massLabel, out fragmentIons))
                                    {
                                        fragmentIons = new List<FragmentIon>();
                                        unmatchedIons.Add(massLabel, fragmentIons);
                                    }
                                    fragmentIons.Add(ion);
                                    // The ion takes the matched peak's m/z and intensity,
                                    // whichever charge matched.
                                    ion.MeasuredMZ = (float)dataPoint.massMeassured;
                                    ion.Intensity = (float)dataPoint.intensity;

                                    // A changed charge needs a FragmentMeta for the new charge. An
                                    // existing one is reused by id; otherwise a new one is
                                    // registered in both static lookups under the next MetaCounter
                                    // value, and its loss label is registered too if it is new.
                                    if (ion.Meta.Charge != charge) //need to change meta obj
                                    {
                                        string fragId = FragmentMeta.getFragmentMetaId(ion.Meta.Type.ToString(), ion.Meta.Position.ToString(), (int)charge, ion.Meta.LossType.DeltaMass);
                                        FragmentMeta meta = null;
                                        if (!FragmentIon.fragmentMetaDictionary.TryGetValue(fragId, out meta))
                                        {
                                            meta = new FragmentMeta();
                                            meta.Type = ion.Meta.Type;
                                            meta.LossType = ion.Meta.LossType;
                                            meta.Charge = charge;
                                            meta.Position = ion.Meta.Position;
                                            meta.Id = fragId;
                                            FragmentIon.MetaCounter++;
                                            meta.MetaKey = FragmentIon.MetaCounter;
                                            FragmentIon.fragmentMetaDictionary.Add(fragId, meta);
                                            FragmentIon.fragmentMetaLookup[FragmentIon.MetaCounter] = meta;
                                            if (!FragmentIon.lossTypeLookup.ContainsKey(meta.LossType.Label))
                                            {
                                                FragmentIon.lossTypeCounter++;
                                                FragmentIon.lossTypeLookup[meta.LossType.Label] = FragmentIon.lossTypeCounter;
                                            }
                                        }

                                        // Points the ion at the meta for its matched charge.
                                        ion.MetaKey = meta.MetaKey;
                                    }
                                }

                                // Counts every ion that reached the charge search, matched or not,
                                // both overall and per precursor charge.
                                totalFragments++;
                                if (fragmentIonsTotalByPrecursorCharge.ContainsKey(precursor.Charge))
                                {
                                    fragmentIonsTotalByPrecursorCharge[precursor.Charge]++;
                                }
                                else
                                {
                                    fragmentIonsTotalByPrecursorCharge.Add((int)precursor.Charge, 1);
                                }
                            } // fragment loop
                            // Within each rounded-m/z group, ions sorted by MeasuredMZ are
                            // compared with the current survivor; any next ion within 0.05 of it
                            // competes through checkPriority, and only the winner stays valid.
                            foreach (var sameMassGroup in unmatchedIons.Values)
                            {
                                if (sameMassGroup.Count > 1)
                                {
                                    sameMassGroup.Sort(FragmentIon.MeasuredMZComparer);
                                    // Index of the ion currently kept; it moves to the next ion
                                    // when that ion wins or lies 0.05 or more away. For example,
                                    // with y at 500.30, b at 500.33 and y at 500.40, the b ion
                                    // loses to the y at 500.30, and the y at 500.40 is 0.10 away,
                                    // so it becomes the new survivor.
                                    var currIonIx = 0;
                                    for (var ionIx = 0; ionIx < sameMassGroup.Count - 1; ionIx++)
                                    {
                                        var currIon = sameMassGroup[currIonIx];
                                        var nextIon = sameMassGroup[ionIx + 1];
                                        if (Math.Abs(currIon.MeasuredMZ - nextIon.MeasuredMZ) < .05)
                                        {
                                            currIon.Invalid = true;
                                            nextIon.Invalid = true;
                                            FragmentIon ionToKeep = checkPriority(currIon, nextIon);
                                            if (ionToKeep == nextIon)
                                            {
                                                currIonIx = ionIx + 1;
                                            }
                                            ionToKeep.Invalid = false;
                                        }
                                        else
                                        {
                                            currIonIx = ionIx + 1;
                                        }
                                    }
                                }
                            }
                            if (intChargeFixCounter != 0)
                            {
                                precursorsContainingFixedFragment++;
                            }
                            // Counts processed spectra, not distinct precursors, so a precursor
                            // with several searched spectra is counted once per spectrum.
                            totalpresursors++;
                        } // spectrum loop

                        // The raw file is closed before logging; the cache write below happens
                        // whether or not the raw file was usable.
                        raw.close();

                        // Statistics are logged only when the software version is at least
                        // Genesis1_5_5_0.
                        if (GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= GenesisEnvironmentUtil.GenesisVersion.Genesis1_5_5_0)
                        {
                            MessageLoggerNS.MessageLogger.getInstance().logLine("Fragments - Unmatched: " + unmatchedFragments + "  Fixed: " + fixedFragments + "  Total: " + totalFragments, MessageLoggerNS.ErrorLevel.INFO, MessageLoggerNS.MessageType.CONSOLE, null, lcRun.getParent().getMessageChannel());
                            foreach (var pair in fragmentIonsTotalByPrecursorCharge)
                            {
                                int fixedFragsForThisCharge = 0;
                                // Charges with fragments but no fixes log 0, because TryGetValue
                                // leaves the out value at 0 on a miss.
                                fragmentIonsFixedByPrecursorCharge.TryGetValue(pair.Key, out fixedFragsForThisCharge);
                                MessageLoggerNS.MessageLogger.getInstance().logLine("Precursor charge: " + pair.Key + "  Fixed: " + fixedFragsForThisCharge + "  Total: " + pair.Value, MessageLoggerNS.ErrorLevel.INFO, MessageLoggerNS.MessageType.CONSOLE, null, lcRun.getParent().getMessageChannel());
                            }

                            MessageLoggerNS.MessageLogger.getInstance().logLine("Precursor Fixed: " + precursorsContainingFixedFragment + "/ " + totalpresursors, MessageLoggerNS.ErrorLevel.INFO, MessageLoggerNS.MessageType.CONSOLE, null, lcRun.getParent().getMessageChannel());
                        }
                    }
                    else
                    {
                        MessageLoggerNS.MessageLogger.getInstance().logLine("Raw file not found: " + lcRun.RawFileName, MessageLoggerNS.ErrorLevel.WARN, MessageLoggerNS.MessageType.CONSOLE, null, lcRun.getParent().getMessageChannel());
                    }

                    // Writes the run back to cache with both delete flags set.
                    lcRun.toCache(deleteAfterOper: true, deleteCache: true);

                    // counter has already moved past this run, so FlushFullGC runs after the 1st,
                    // 3rd, 5th and later searched runs.
                    if (counter % 2 == 0) EnvironmentVariables.Util.FlushFullGC();
                }
            }
            catch (Exception e1)
            {
                // The exception is printed to the console and rethrown unchanged, so the remaining
                // runs are not searched.
                Console.Write(e1);
                throw;
            }
        }

        /// <summary>
        /// Returns the ion to keep: the lower sum of ion-type value plus 2 for any common loss
        /// wins. On a tie the lower charge wins, and equal charges return newIon. For example, a y
        /// ion with H2O loss scores 3 and a plain b ion scores 2, so the b ion is kept.
        /// </summary>
        public static FragmentIon checkPriority(FragmentIon currIon, FragmentIon newIon)
        {
            int priorityCurr = 0;
            int priorityNew = 0;
            ionTypePriorityValue.TryGetValue(currIon.Type, out priorityCurr);
            ionTypePriorityValue.TryGetValue(newIon.Type, out priorityNew);
            if (currIon.LossType.CommonLossType != CommonLossTypes.None)
            {
                priorityCurr += 2;
            }
            if (newIon.LossType.CommonLossType != CommonLossTypes.None)
            {
                priorityNew += 2;
            }
            if (priorityCurr < priorityNew)
            {
                return currIon;
            }
            else if (priorityNew < priorityCurr)
            {
                return newIon;
            }
            if (currIon.Charge < newIon.Charge)
            {
                return currIon;
            }
            return newIon;
        }

        /// <summary>
        /// Converts m/z between charges by taking the mass at the current charge with
        /// MSUtil.getMass and reapplying the new charge with MSUtil.applyCharge; equal charges
        /// return the input unchanged.
        /// </summary>
        public double ChangeCharge(double mz, byte currentCharge, byte newCharge)
        {
            if (currentCharge != newCharge)
            {
                double origM = ProteomicsTools.MSAlgorithms.MSUtil.getMass(mz, currentCharge);
                double newMz = ProteomicsTools.MSAlgorithms.MSUtil.applyCharge(origM, newCharge);
                return newMz;
            }
            return mz;
        }

        public override void abort()
        {
            this.abortProcess = true;
        }

        public override string getName()
        {
            return "Searching For Fragment Ions in Spectra...";
        }

        public override bool allowBroadcast()
        {
            // Returns true for any software version whose numeric value is at least -1.
            return (int)GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= -1 ? true : false;
        }
    }
}
