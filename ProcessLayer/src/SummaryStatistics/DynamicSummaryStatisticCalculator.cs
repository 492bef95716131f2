/*
 * Builds a DynamicSummaryStatistics object from the LC runs passed to the constructor.
 * getSingleRunStatistics copies totals that the first run has already computed.
 * getDynamicStatistics walks every precursor and fragment group of every run and gathers
 * identifiers into hash sets, so an identifier seen in several runs or precursors counts once.
 * Both methods give the MS2 identification rate as a scan-weighted average, take the median MS1
 * quantity from MedianMS1QuantityCalculator over the whole list, and report the target protein
 * count only when the first run's parent has TargetMatchingDone. Both catch any exception, write
 * it to the console and return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Genesis.TransferObjects;

namespace ProcessLayer.SummaryStatistics
{
    public class DynamicSummaryStatisticCalculator
    {
        /// <summary>
        /// This holds the caller's list reference itself, so changes the caller makes to that list
        /// are seen by the next call. Neither method writes to it.
        /// </summary>
        List<Genesis.TransferObjects.LcRun> runs = null;

        public DynamicSummaryStatisticCalculator(List<Genesis.TransferObjects.LcRun> runs)        
        {
            this.runs = runs;
        }

        /// <summary>
        /// Uses only runs[0]. An empty list throws inside the try, and the method returns null.
        /// </summary>
        public DynamicSummaryStatistics getSingleRunStatistics()
        {
            try
            {
                int ms1Count = 0;
                int msMsCount = 0;
                double id = 0;
                // The rate stays NaN when there are no MS/MS scans, because the division below is
                // guarded by msMsCount > 0.
                double msMsIdentitifyPercentage = double.NaN;
                int targetProteinCount = 0;
                int decoyPeptideCount = 0;

                int referencePeptideDataCount = 0;
                double rSquared = 0,telvotroReferencePeptidesPeakCapacity=0,endogenousPeakCapacity=0;

                LcRun lrun = runs[0];
                ms1Count+= lrun.MsCount;
                msMsCount+= lrun.MsMsCount;
                // The percentage is weighted by scan count, so the combined rate is id /
                // msMsCount.
                id += lrun.MsMsCount * lrun.MsMsPercentIdentified;
                targetProteinCount += lrun.TargetProteinCount;
                rSquared = lrun.getRMS();
                referencePeptideDataCount+= lrun.ReferencePeptideDataCount;
                telvotroReferencePeptidesPeakCapacity += lrun.FensatixReferencePeptidesPeakCapacity;
                endogenousPeakCapacity += lrun.EndogenousPeakCapacity;

                MedianMS1QuantityCalculator ms1CalcMedian = new MedianMS1QuantityCalculator();
                DynamicSummaryStatistics summaryStats = new DynamicSummaryStatistics();

                // The static Precursor.defaultProteinGroupType chooses which of the run's two
                // precomputed pairs of protein group and accession counts is reported.
                if(Precursor.defaultProteinGroupType == ProteinGroupType.TELVOTRO_PROTEIN)
                {
                    summaryStats.UniqueProteinGroupCount  += lrun.telvotroUniqueProteinGroupCount;
                    summaryStats.UniqueAccessionIdCount  += lrun.telvotroUniqueAccessionIdCount;
                }else{
                   summaryStats.UniqueProteinGroupCount += lrun.SEUniqueProteinGroupCount;
                   summaryStats.UniqueAccessionIdCount += lrun.SEUniqueAccessionIdCount;
                }
                summaryStats.UniquePICMIDCount = lrun.UniquePICMIDCount;
                summaryStats.UniquePICMIDWithChargeCount = lrun.UniquePICMIDWithChargeCount;
                summaryStats.StrippedSequenceCount = lrun.UniqueStrippedSequenceCount;
                summaryStats.FragmentCount = lrun.FragmentCount;
                // The proteotypic counts are set only when the run's parent has finished protein
                // inference. Otherwise they keep whatever value a new DynamicSummaryStatistics
                // starts with.
                if (lrun.getParent().TELVOTROProteinInferenceDone)
                {
                    summaryStats.ProteotypicStrippedSequenceCount = lrun.ProteotypicStrippedSequenceCount;
                    summaryStats.UniqueProteotypicProteinCount = lrun.UniqueProteotypicProteinCount;
                }
                // With a single run, id / msMsCount reduces to that run's MsMsPercentIdentified
                // whenever the run has any MS/MS scans.
                if (msMsCount > 0)
                    msMsIdentitifyPercentage = id / (double) msMsCount;

                summaryStats.MS1Count = ms1Count;
                summaryStats.MS2Count = msMsCount;
                summaryStats.MS2IdentificationRate = msMsIdentitifyPercentage;
                // Unlike the other values here, the median is computed over the whole runs list,
                // not only runs[0].
                summaryStats.MedianMS1Quantity = ms1CalcMedian.getMedianMS1Quantity(runs);
                summaryStats.DecoyPeptideCount = decoyPeptideCount;
                summaryStats.SumReferencePeptides = referencePeptideDataCount;

                // Reaching this line means runs[0] was read without throwing, so runs.Count is at
                // least one here.
                if (runs.Count > 0)
                {
                    // rSquared holds a single run's value, so it is not divided by the run count.
                    summaryStats.AverageRSquared = rSquared;
                    summaryStats.FensatixReferencePeakCapacity = telvotroReferencePeptidesPeakCapacity;
                    summaryStats.EndogenousPeakCapacity = endogenousPeakCapacity;
                }
                // The target protein count is filled in only after target matching has been done
                // on the first run's parent.
                if (runs.Count > 0 && runs[0].getParent().TargetMatchingDone)
                {

                    summaryStats.TargetProteinCount = targetProteinCount;
                }
                return summaryStats;
            }
            catch (Exception e)
            {
                // The exception is only written out and not rethrown, so control falls through to
                // return null. Callers must check for null.
                System.Console.WriteLine(e);

            }
            return null;
        }


        /// <summary>
        /// Counts unique identifiers across all runs from non-decoy significant fragment groups.
        /// Any exception is logged, and the method returns null.
        /// </summary>
        public DynamicSummaryStatistics getDynamicStatistics()
        {
            try
            {
                // HashSets remove duplicates across all runs and precursors, so each Count below
                // is the number of distinct identifiers.
                HashSet<string> picmidwithchargeCount = new HashSet<string>();
                HashSet<string> picmidCount = new HashSet<string>();
                //GATHER PROTEIN GROUP INFORMATION
                HashSet<string> proteinGroupMap = new HashSet<string>();
                HashSet<string> accessionIDMap = new HashSet<string>();
                HashSet<string> strippedSequenceCount = new HashSet<string>();
                HashSet<string> proteotypicStrippedSequenceCount = new HashSet<string>();
                HashSet<string> uniqueProteotypicProteinCount = new HashSet<string>();
                HashSet<string> contaminantCount = new HashSet<string>();
                // targetPeptideCount sums each run's TargetProteinCount and is reported as
                // TargetProteinCount.
                int targetPeptideCount = 0,fragCount = 0,decoyPeptideCount = 0,ms1Count = 0, msMsCount = 0;
                int referencePeptideDataCount = 0;
                double id = 0;
                double msMsIdentitifyPercentage = double.NaN;

               
                double rSquared = 0,meanReferencePeptidePeakCap=0,meanEndPeakCap=0;

                // A null runs list throws here. The catch below then turns that into a null
                // result.
                foreach (Genesis.TransferObjects.LcRun lrun in runs)
                {
                    ms1Count += lrun.MsCount;
                    msMsCount += lrun.MsMsCount;
                    id += lrun.MsMsCount * lrun.MsMsPercentIdentified;
                    targetPeptideCount += lrun.TargetProteinCount;
                    // This is summed over every run and averaged into AverageRSquared.
                    rSquared += lrun.getRMS();

                    referencePeptideDataCount += lrun.ReferencePeptideDataCount;
                    meanReferencePeptidePeakCap += lrun.FensatixReferencePeptidesPeakCapacity;
                    meanEndPeakCap += lrun.EndogenousPeakCapacity; 

                    // Each run enumerates its precursors, and each precursor enumerates its
                    // fragment groups. A precursor with no fragment groups adds nothing, including
                    // to the decoy and contaminant counts.
                    foreach (Precursor pg in lrun)
                    {
                        foreach (Genesis.TransferObjects.FragmentGroup fpg in pg)
                        {
                            // The decoy and contaminant checks run once per fragment group, so a
                            // decoy precursor adds one to the count for each of its groups.
                            if (!pg.IsDecoy)
                            {
                                // The identifiers come from the precursor, not the group, so a
                                // precursor with several significant groups adds the same values
                                // again and each set keeps one copy.
                                if (fpg.IsSignificant)
                                {
                                    picmidCount.Add(pg.PrimaryIsotopeCanonicalMoleculeID);
                                    //this is a hack due to OW issue...we at least need to show how many scans with different charge states have been identified. 
                                    if (!picmidwithchargeCount.Contains(pg.PrimaryIsotopeCanonicalMoleculeIDWithCharge))
                                    {
                                        picmidwithchargeCount.Add(pg.PrimaryIsotopeCanonicalMoleculeIDWithCharge);

                                        // Fragments are counted only for the first significant
                                        // group of each charge-specific identifier. Later groups
                                        // with the same identifier add nothing.
                                        fragCount += fpg.ApexMs2Spectra.Count();
                                    }
                                    // isProteoTypic is a nullable bool. Both null and false leave
                                    // the precursor out of the proteotypic sets.
                                    if (pg.isProteoTypic != null)
                                    {
                                        if (pg.isProteoTypic.Value == true)
                                        {
                                            proteotypicStrippedSequenceCount.Add(pg.StrippedSequence);
                                            //count string or multiple strings if more than one.
                                            foreach (ProteinGroup pGrp in pg.getProteinGroupList(Precursor.defaultProteinGroupType))
                                            {
                                                uniqueProteotypicProteinCount.Add(pGrp.ProteinGroupId);
                                            }
                                        }
                                    }
                                    strippedSequenceCount.Add(pg.StrippedSequence);
                                    // Groups come from the same default protein group type that
                                    // the single-run method uses to pick its counts.
                                    foreach (ProteinGroup pGrp in pg.getProteinGroupList(Precursor.defaultProteinGroupType))
                                    {
                                        string proteinNamesString = pGrp.ProteinGroupId;
                                        // A group id with several names separated by ';' counts as
                                        // one protein group, but each name counts as its own
                                        // accession ID.
                                        proteinGroupMap.Add(proteinNamesString);
                                        // A null or empty id is still added to proteinGroupMap,
                                        // but it adds no accession. For example, the groups "A;B"
                                        // and then "A" give two protein groups and two accession
                                        // IDs.
                                        if (!String.IsNullOrEmpty(proteinNamesString))
                                        {
                                            string[] proteinNames = pGrp.ProteinGroupId.Split(';');
                                            for (int j = 0; j < proteinNames.Length; j++)
                                            {
                                                accessionIDMap.Add(proteinNames[j]);

                                            }
                                        }

                                    }


                                }
                            }
                            else if (pg.IsDecoy)
                            {
                                decoyPeptideCount++;
                            }
                            if (pg.IsContaminant)
                            {
                                // Contaminants are keyed by the canonical molecule ID and counted
                                // whether or not the precursor is a decoy or its group is
                                // significant.
                                contaminantCount.Add(pg.PrimaryIsotopeCanonicalMoleculeID);
                            }
                        }
                    }
                }

                MedianMS1QuantityCalculator ms1CalcMedian = new MedianMS1QuantityCalculator();
                DynamicSummaryStatistics summaryStats = new DynamicSummaryStatistics();
                summaryStats.UniqueProteinGroupCount = proteinGroupMap.Count;
                summaryStats.UniqueAccessionIdCount = accessionIDMap.Count;
                summaryStats.UniquePICMIDCount = picmidCount.Count;
                summaryStats.UniquePICMIDWithChargeCount = picmidwithchargeCount.Count;
                summaryStats.StrippedSequenceCount = strippedSequenceCount.Count;
                summaryStats.FragmentCount = fragCount;
                // If protein inference was not done, these counts stay null rather than 0.
                if (runs.Count > 0 && runs[0].getParent().TELVOTROProteinInferenceDone)
                {
                    summaryStats.ProteotypicStrippedSequenceCount = proteotypicStrippedSequenceCount.Count;
                }
                if (runs.Count > 0 && runs[0].getParent().TELVOTROProteinInferenceDone)
                {
                    summaryStats.UniqueProteotypicProteinCount = uniqueProteotypicProteinCount.Count;
                }
                // For example, a run of 1000 scans at 40 and a run of 3000 at 20 give an id of
                // 100000 and a rate of 100000 / 4000 = 25.
                if (msMsCount > 0)
                    msMsIdentitifyPercentage = id / (double) msMsCount;

                summaryStats.MS1Count = ms1Count;
                summaryStats.MS2Count = msMsCount;
                summaryStats.MS2IdentificationRate = msMsIdentitifyPercentage;
                summaryStats.MedianMS1Quantity = ms1CalcMedian.getMedianMS1Quantity(runs);
                summaryStats.DecoyPeptideCount = decoyPeptideCount;
                summaryStats.ContaminantCount = contaminantCount.Count;
                summaryStats.SumReferencePeptides = referencePeptideDataCount;

                if (runs.Count > 0)
                {
                    // These are plain means over the runs. For example, RMS values of 0.9 and 0.8
                    // give 0.85.
                    summaryStats.AverageRSquared = rSquared / (double) runs.Count;
                    summaryStats.FensatixReferencePeakCapacity = meanReferencePeptidePeakCap / runs.Count;
                    summaryStats.EndogenousPeakCapacity = meanEndPeakCap / runs.Count;
                }
                // As in the single-run method, only the first run's parent flag decides whether
                // the summed target count is reported.
                if (runs.Count > 0 && runs[0].getParent().TargetMatchingDone)
                {

                    summaryStats.TargetProteinCount = targetPeptideCount;
                }

                // The counts were already copied into summaryStats as integers, so clearing the
                // sets does not change the returned values.
                proteinGroupMap.Clear();
                accessionIDMap.Clear();
                picmidCount.Clear();
                picmidwithchargeCount.Clear();
                strippedSequenceCount.Clear();
                proteotypicStrippedSequenceCount.Clear();
                uniqueProteotypicProteinCount.Clear();
                contaminantCount.Clear();
                return summaryStats;
            }
            catch (Exception e)
            {
                // Any failure, including a null runs list or a null parent, ends here, and the
                // method returns null.
                System.Console.WriteLine(e);
            }
            return null;
            
        }

    }
}
