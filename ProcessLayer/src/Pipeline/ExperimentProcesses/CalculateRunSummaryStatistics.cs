/*
 * Builds per-run and experiment-wide quality statistics by walking every run's precursors once.
 * Only significant, valid, non-decoy precursors feed the statistics, and each of their fragment
 * groups counts as one PSM. Per-run sets, lists and counters are rebuilt for each run and written
 * onto that run, while a second group of sets lives across the whole loop and feeds both the
 * cumulative saturation plots and the experiment totals set at the end. It reads ObservediRT,
 * MS1Quantity and the broad-peak flags, which the iRT and MS1 elution steps set, so it belongs
 * after those steps.
 */
using System;
using System.Collections.Generic;
using Genesis.TransferObjects;
using MessageLoggerNS;
using ProcessLayer.Pipeline;
using System.Xml.Serialization;
using ReportableInterface;
using System.Linq;
using PelbeRex.Stats;
using EnvironmentVariables;
using static GenesisEnvironmentUtil.Util;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
  /// <summary>
  /// Calculates per-run and experiment-wide summary statistics.
  /// </summary>
  public class CalculateRunSummaryStatistics : AbstractExperimentProcess
  {
    /// <summary>
    /// Aggregates identification, retention, intensity, mass-error and protein counts for each run
    /// and for the experiment. Only significant, valid, non-decoy precursors contribute, and the
    /// counters advance once per fragment group, that is per PSM.
    /// </summary>
    internal override void execute(ref Experiment e)
    {
      // These sets are created once, outside the run loop, so they keep growing from run to run.
      // That makes their counts cumulative at each saturation-plot key and experiment-wide at the
      // end.
      HashSet<string> uniquePICMIDs = new HashSet<string>();
      HashSet<string> uniquePICMIDwithCharges = new HashSet<string>();
      HashSet<string> uniqueCMIDwithCharges = new HashSet<string>();
      HashSet<string> uniqueCMIDs = new HashSet<string>();
      HashSet<string> uniqueStrippedSequences = new HashSet<string>();
      HashSet<string> proteotypicStrippedSequences = new HashSet<string>();
      HashSet<string> proteinGroups = new HashSet<string>();
      int runIndex = 0;
      foreach(var LCrun in e){
        LCrun.loadCache();
        
        // Created fresh for every run, so each count written to LCrun describes that run alone.
        // This includes the protein, accession, evidence and decoy sets below.
        HashSet<string> eachRuneUniquePICMIDs = new HashSet<string>();
        HashSet<string> eachRuneUniquePICMIDwithCharges = new HashSet<string>();
        HashSet<string> eachRuneUniqueCMIDwithCharges = new HashSet<string>();
        HashSet<string> eachRuneUniqueCMIDs = new HashSet<string>();
        HashSet<string> eachRuneUniqueStrippedSequences = new HashSet<string>();
        HashSet<string> eachRunproteotypicStrippedSequences = new HashSet<string>();
        HashSet<string> eachRuneUniquePICMIDs_Early = new HashSet<string>();
        HashSet<string> eachRuneUniquePICMIDwithCharges_Early = new HashSet<string>();
        HashSet<string> eachRuneUniquePICMIDs_Late = new HashSet<string>();
        HashSet<string> eachRuneUniquePICMIDwithCharges_Late = new HashSet<string>();
        HashSet<string> eachRuneUniquePICMIDs_Mid = new HashSet<string>();
        HashSet<string> eachRuneUniquePICMIDwithCharges_Mid = new HashSet<string>();
        HashSet<string> eachRunProteotypicProteinGroups = new HashSet<string>();
        HashSet<string> uniqueSEProteinGroups = new HashSet<string>();
        HashSet<string> uniqueSEAccess = new HashSet<string>();
        HashSet<string> uniqueBGSProteinGroups = new HashSet<string>();
        HashSet<string> uniqueBGSAccess = new HashSet<string>();
        HashSet<string> uniqueEvidenceProteinGroup = new HashSet<string>();
        HashSet<string> uniqueDecoy = new HashSet<string>();
        
        // Per-run tallies. The broad-peak counters and totalPSMCount advance once per fragment
        // group, so the ratios built from them are shares of PSMs.
        int runBroadEarlyPrecursorCount = 0;
        int runBroadLatepPrecursorCount = 0;
        int runBroadPrecursorCount = 0;
        int runMissedClevagePSMCount = 0;
        int totalPSMCount = 0;
        // Raw values collected per PSM. Each list is sorted before Stats.quantile reads it.
        List<double> irtValues = new List<double>();
        List<double> earlyRetentionLength = new List<double>();
        List<double> lateRetentionLength = new List<double>();
        List<double> midRetentionLength = new List<double>();
        List<double> precursorIntensities = new List<double>();
        List<double> contaminantPrecurorInstensities = new List<double>();
        
        List<double> saturationPlotPeptideRatio = new List<double>();
        List<double> massErrorValues = new List<double>();
        List<double> uncalibratedMassErrorValues = new List<double>();
        int fragmentCount = 0;
        // Monoisotopic m/z values, gathered only for benchmark experiments.
        List<double> q1 = new List<double>();
        foreach (var precursor in LCrun)
        {
          // The filters run in this order: not significant, then invalid, then decoy. A decoy that
          // is insignificant or invalid is therefore not counted in uniqueDecoy either.
          if (!precursor.IsSignificant)
            continue;

          if (precursor.Invalid)
            continue;
          
          
          // Decoys are counted by their accession string only and are excluded from every other
          // statistic.
          if(precursor.IsDecoy) {
            uniqueDecoy.Add(precursor.SEAccessionNumbers);
            continue;
          }
          
          // Missed cleavages are counted once per precursor, yet are later divided by the PSM
          // count.
          if(precursor.MissedCleavages >0)
            runMissedClevagePSMCount++;
          
          foreach(var fragmentGroup in precursor) {
            totalPSMCount++;
            
            // Added inside the fragment-group loop, so a precursor with three groups puts its iRT
            // in the list three times. The quartiles are therefore weighted by PSM.
            if(!double.IsNaN(precursor.ObservediRT)) {
              irtValues.Add(precursor.ObservediRT);
            }
            // Collected only when the precursor has RtInfo and the experiment is a benchmark.
            if(precursor.RtInfo!=null && e.IsBenchmark) {
              q1.Add(fragmentGroup.MonoisotopicMz);
            }
            // Groups with a NaN quantity are left out of the intensity lists, so the dynamic range
            // uses quantified groups only. Contaminant intensities also stay in the overall list.
            if(!double.IsNaN(fragmentGroup.MS1Quantity)) {
              precursorIntensities.Add(fragmentGroup.MS1Quantity);
              if(precursor.IsContaminant)
                contaminantPrecurorInstensities.Add(fragmentGroup.MS1Quantity);
            }
                      
            // Repeated IDs from other groups or precursors have no effect on these sets, so each
            // distinct ID is counted once.
            eachRuneUniqueCMIDs.Add(fragmentGroup.CanonicalMoleculeID);
            uniqueCMIDs.Add(fragmentGroup.CanonicalMoleculeID);
            uniquePICMIDs.Add(precursor.PrimaryIsotopeCanonicalMoleculeID);
            uniquePICMIDwithCharges.Add(precursor.PrimaryIsotopeCanonicalMoleculeIDWithCharge);
            uniqueCMIDwithCharges.Add(fragmentGroup.CanonicalMoleculeIDWithCharge);
            uniqueStrippedSequences.Add(precursor.StrippedSequence);
          
            // Fragments are added once per new charged CMID.
            if(!eachRuneUniqueCMIDwithCharges.Contains(fragmentGroup.CanonicalMoleculeIDWithCharge)) {
              eachRuneUniqueCMIDwithCharges.Add(fragmentGroup.CanonicalMoleculeIDWithCharge);
              // The CMID is marked as seen even when ApexMs2Spectra is null. A later group with
              // the same charged CMID adds nothing, even if it has spectra.
              if(fragmentGroup.ApexMs2Spectra != null)
                fragmentCount += fragmentGroup.ApexMs2Spectra.Count();
            }
          
            eachRuneUniquePICMIDs.Add(precursor.PrimaryIsotopeCanonicalMoleculeID);
            eachRuneUniquePICMIDwithCharges.Add(precursor.PrimaryIsotopeCanonicalMoleculeIDWithCharge);
            // early elution peptides, iRT < 5.25
            if(precursor.ObservediRT < 5.25) {
              eachRuneUniquePICMIDs_Early.Add(precursor.PrimaryIsotopeCanonicalMoleculeID);
              eachRuneUniquePICMIDwithCharges_Early.Add(precursor.PrimaryIsotopeCanonicalMoleculeIDWithCharge);
              earlyRetentionLength.Add(precursor.RetentionLength);
            }
            // late elution peptides, iRT > 86.5
            else if(precursor.ObservediRT > 86.5) {
              eachRuneUniquePICMIDs_Late.Add(precursor.PrimaryIsotopeCanonicalMoleculeID);
              eachRuneUniquePICMIDwithCharges_Late.Add(precursor.PrimaryIsotopeCanonicalMoleculeIDWithCharge);
              lateRetentionLength.Add(precursor.RetentionLength);
            }
            // mid elution peptides, 5.25 <= iRT <= 86.5
            else {
              // A precursor whose ObservediRT is NaN fails both comparisons above and lands here.
              // Its IDs and RetentionLength are therefore counted as mid-eluting.
              eachRuneUniquePICMIDs_Mid.Add(precursor.PrimaryIsotopeCanonicalMoleculeID);
              eachRuneUniquePICMIDwithCharges_Mid.Add(precursor.PrimaryIsotopeCanonicalMoleculeIDWithCharge);
              midRetentionLength.Add(precursor.RetentionLength);
            }
            // Proteotypic protein groups are taken from the default protein group type, the same
            // type used for the search-engine counts below.
            if(precursor.isProteoTypic==true) {
              proteotypicStrippedSequences.Add(precursor.StrippedSequence);
              eachRunproteotypicStrippedSequences.Add(precursor.StrippedSequence);
              foreach(var proteins in precursor.getProteinGroupList(Precursor.defaultProteinGroupType)){
                eachRunProteotypicProteinGroups.Add(proteins.ProteinGroupId);
              }
            }

            eachRuneUniqueStrippedSequences.Add( precursor.StrippedSequence);
            uniqueEvidenceProteinGroup.Add(precursor.MQEvidenceFileBasedProteinId);
            // Example: group "P1;P2" adds one group and two accessions. A later group "P2;P3" adds
            // one more group but only P3 as a new accession.
            foreach(var prot in precursor.getProteinGroupList(Precursor.defaultProteinGroupType)) {
              uniqueSEProteinGroups.Add(prot.ProteinGroupId);
              proteinGroups.Add(prot.ProteinGroupId);
              // Search-engine protein group IDs are split on ';' so each accession is counted
              // once.
              foreach(string access in prot.ProteinGroupId.Split(new char[]{';'})) {
                uniqueSEAccess.Add(access);
              }
            }
            
            // BGS groups are keyed by InferenceId, and their accessions come from each protein's
            // AccessionId rather than from split strings.
            foreach(var prot in precursor.getProteinGroupList(ProteinGroupType.BGS)) {
              var inferenceId = prot.InferenceId;
              uniqueBGSProteinGroups.Add(inferenceId);
              foreach(var protein in prot.ProteinList ) {
                uniqueBGSAccess.Add(protein.AccessionId);
              }
            }
            
            // The flags belong to the precursor but are counted per PSM, so a flagged precursor
            // with two groups adds two.
            if(precursor.HasEarlyBroadPeak)
                runBroadEarlyPrecursorCount++;
            if(precursor.HasLateBroadPeak)
                runBroadLatepPrecursorCount++;
            // This threshold uses RetentionLength and is counted per PSM, like the early and late
            // broad-peak flags.
            if(precursor.RetentionLength>4)
                runBroadPrecursorCount++;            
            // mass error
            if(precursor.showInReport(ReportableConsumer.GENESIS)) {
              // Both errors must be non-NaN, so the calibrated and uncalibrated lists always hold
              // the same number of values. Absolute values are narrowed to float before being
              // stored.
              if(!double.IsNaN(fragmentGroup.CalibratedMassErrorPPM) && !double.IsNaN(fragmentGroup.UnCalibratedMassErrorPPM)) {
                massErrorValues.Add((float)Math.Abs(fragmentGroup.CalibratedMassErrorPPM));
                uncalibratedMassErrorValues.Add((float)Math.Abs(fragmentGroup.UnCalibratedMassErrorPPM));
              }
            }
          }
        }
        // Stats.quantile is given sorted lists here. At least three values are required before
        // IQR, dynamic range or medians are set, otherwise the run keeps its earlier values.
        irtValues.Sort();
        if(irtValues.Count>2) {
          LCrun.iRT_IQR = Stats.quantile(irtValues,0.75) - Stats.quantile(irtValues, 0.25);
          // PSMs per iRT unit of the interquartile range. Example: 900 PSMs over an IQR of 30
          // gives 30. An IQR of zero gives infinity.
          LCrun.PepIdRateIQR = ((double)totalPSMCount)/LCrun.iRT_IQR;
        }
        // The averages need at least two values, which is fewer than the three the quantile
        // statistics need.
        if(massErrorValues.Count>=2)
          LCrun.AverageAbsCalibratedMassError = (float)massErrorValues.Average();
        if(uncalibratedMassErrorValues.Count>=2)
          LCrun.AverageAbsUncalibratedMassError = (float)uncalibratedMassErrorValues.Average();
        precursorIntensities.Sort();
        // The dynamic range becomes infinite when the 5th-percentile intensity is zero.
        if(precursorIntensities.Count>2) {
          // Ratio of the 95th to the 5th intensity percentile. Example: 1e8 / 1e5 = 1000.
          LCrun.DynamicRange = Stats.quantile(precursorIntensities, 0.95) / Stats.quantile(precursorIntensities, 0.05);
        }
        earlyRetentionLength.Sort();
        if(earlyRetentionLength.Count>2) {
          LCrun.EarlyRetentionLengthMedian = Stats.quantile(earlyRetentionLength, 0.50);
        }
        midRetentionLength.Sort();
        if(midRetentionLength.Count>2) {
          LCrun.MidRetentionLengthMedian = Stats.quantile(midRetentionLength, 0.50);
        }
        lateRetentionLength.Sort();
        if(lateRetentionLength.Count>2) {
          LCrun.LateRetentionLengthMedian = Stats.quantile(lateRetentionLength, 0.50);
        }
        // Unlike the other statistics, a single contaminant intensity is enough to set the
        // average.
        if(contaminantPrecurorInstensities.Count>=1) {
          LCrun.AverageContaminantMS1Intensity = (float)contaminantPrecurorInstensities.Average();
        }
        // Each of these counts comes from a per-run set filled above, so it is independent of the
        // other runs.
        LCrun.UniqueCMIDCount = eachRuneUniqueCMIDs.Count();
        LCrun.UniqueProteotypicProteinCount = eachRunProteotypicProteinGroups.Count;
        
        LCrun.MaxQuantEvidenceFileBasedProteinGroupCount = uniqueEvidenceProteinGroup.Count;
        LCrun.SEUniqueProteinGroupCount = uniqueSEProteinGroups.Count;
        LCrun.SEUniqueAccessionIdCount = uniqueSEAccess.Count;
        LCrun.bgsUniqueProteinGroupCount = uniqueBGSProteinGroups.Count;
        LCrun.bgsUniqueAccessionIdCount = uniqueBGSAccess.Count;
        LCrun.UniquePICMIDCount = eachRuneUniquePICMIDs.Count;
        LCrun.UniquePICMIDWithChargeCount = eachRuneUniquePICMIDwithCharges.Count;
        LCrun.EarlyUniquePICMIDCount = eachRuneUniquePICMIDs_Early.Count;
        LCrun.EarlyUniquePICMIDWithChargeCount = eachRuneUniquePICMIDwithCharges_Early.Count;
        LCrun.LateUniquePICMIDCount = eachRuneUniquePICMIDs_Late.Count;
        LCrun.LateUniquePICMIDWithChargeCount = eachRuneUniquePICMIDwithCharges_Late.Count;
        LCrun.MidUniquePICMIDCount = eachRuneUniquePICMIDs_Mid.Count;
        LCrun.MidUniquePICMIDWithChargeCount = eachRuneUniquePICMIDwithCharges_Mid.Count;
        LCrun.ProteotypicStrippedSequenceCount = eachRunproteotypicStrippedSequences.Count;
        LCrun.UniqueCMIDWithChargeCount = eachRuneUniqueCMIDwithCharges.Count();
        LCrun.UniqueStrippedSequenceCount = eachRuneUniqueStrippedSequences.Count;
        // With no PSMs these ratios divide by zero and become NaN. The broad ratios are
        // percentages, while the missed cleavage ratio is a fraction.
        LCrun.EarlyBroadElutingPepRatio = ((double)runBroadEarlyPrecursorCount / totalPSMCount) * 100.0;
        LCrun.LateBroadElutingPepRatio = ((double)runBroadLatepPrecursorCount / totalPSMCount) * 100.0;
        LCrun.BroadElutingPepRatio = ((double)runBroadPrecursorCount / totalPSMCount) * 100.0;
        LCrun.MissedCleavageRatio = (double)runMissedClevagePSMCount / totalPSMCount;
        // The number of distinct accession strings among this run's significant, valid decoys. It
        // is not a PSM count.
        LCrun.DecoyProteinCount = uniqueDecoy.Count;
        LCrun.FragmentCount = fragmentCount;
        // The benchmark median Q1 needs more than three values.
        if(q1.Count>3 && e.IsBenchmark) {
          LCrun.RefPeptideMedianQ1 = Stats.quantile(q1,0.5);
          MessageLogger.getInstance().logLine("RefPeptideMedianQ1: " + LCrun.RefPeptideMedianQ1, ErrorLevel.INFO, MessageType.DEVELOPER, null, e.getMessageChannel());
        }
        // The index is incremented first, so the saturation plots are keyed 1..n. Each key holds
        // the cumulative unique count over runs 1..index.
        runIndex++;
        // Example: run 1 yields charged PICMIDs {a,b} and run 2 yields {b,c}, giving key 1 = 2 and
        // key 2 = 3.
        e.PrecursorSaturationPlotData[runIndex] = uniquePICMIDwithCharges.Count;
        e.ProteinSaturationPlotData[runIndex] = proteinGroups.Count;
        // Per-run storage is released once this run's summary has been written.
        LCrun.clearStorageItems();
      }
      
      // Read after every run has been added, so UniquePICMIDWithChargeCount equals the last entry
      // of PrecursorSaturationPlotData.
      e.UniquePICMIDCount = uniquePICMIDs.Count;
      e.UniquePICMIDWithChargeCount = uniquePICMIDwithCharges.Count;
      e.UniqueCMIDWithChargeCount = uniqueCMIDwithCharges.Count();
      e.UniqueCMIDCount = uniqueCMIDs.Count;
      e.StrippedSequenceCount = uniqueStrippedSequences.Count;
      e.ProteotypicStrippedSequenceCount = proteotypicStrippedSequences.Count;
    }


    /// <summary>
    /// Nothing is signalled here, so once execute starts it runs through every run.
    /// </summary>
    public override void abort()
    {
    }
    
    public override string getName()
    {
      return "Calculating Run Summary Statistics...";
    }
    public override bool allowBroadcast()
    {
      return SOFTWAREVERSION >= SoftwareVersionType.AGENT_V8;
    }

  }
}
