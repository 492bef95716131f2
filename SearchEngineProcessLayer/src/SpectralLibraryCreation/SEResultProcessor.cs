/*
 * Converts a finished search-engine experiment into the transfer objects used for spectral library
 * creation. ConvertSEResults first builds the target experiment with its de-duplicated FASTA and
 * digest lists. Then, for each super run, it loads the PSMs from the cache and creates a run. It
 * copies the non-decoy precursors into that run, along with their channel fragment groups, PSMs
 * and observed fragment ions. It then calls ClearPSMsFromRAM before moving to the next run. When
 * the processor is built with protein FDR on, only precursors inside the protein FDR whose first
 * protein group is not a decoy are copied.
 */
using SearchEngine_TransferObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using ProteomicsTools.TransferObjects.BasicObjects;
using ProteomicsTools.TransferObjects.SearchEngine;
using Genesis.TransferObjects;
using ProteomicsTools.Data;
using Digestion.Enzyme;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using ProteomicsTools.TransferObjects;
using Digestion;
using GenesisEnvironmentUtil;

namespace SearchEngineProcessLayer.SpectralLibraryCreation
{
  public class SEResultProcessor
  {
    /// <summary>
    /// Filled by CreateGenesisRun and kept for the processor's lifetime; because Dictionary.Add
    /// rejects a repeated key, each raw file path can be converted only once per processor
    /// instance.
    /// </summary>
    Dictionary<string, LcRun> runDictionary = new Dictionary<string, LcRun>();
    private bool withProteinFDR;

    /// <summary>
    /// The flag decides, for every later ConvertSEResults call, whether the protein-level filter
    /// applies.
    /// </summary>
    public SEResultProcessor(bool withProteinFDR)
    {
        this.withProteinFDR = withProteinFDR;
    }

    public Genesis.TransferObjects.Experiment ConvertSEResults(SearchEngine_TransferObjects.Experiment seExperiment, ProcessLayer.AnalysisProperties.AnalysisPropertiesProfileExternal speclibSettings, String benchmarkFolder)
    {
        Genesis.TransferObjects.Experiment currExperiment = CreateGenesisExperiment(seExperiment, speclibSettings, benchmarkFolder);

        foreach (SuperRun superRun in seExperiment)
        {
            // PSMs are loaded here, and ClearPSMsFromRAM is called at the end of the same pass,
            // keeping the cache load to one super run at a time.
            Caching.StoreManager.LoadPSMs(superRun, null);
            Console.WriteLine("Create Genesis run for " + superRun.rawFilePath);
            LcRun run = CreateGenesisRun(superRun);

            //adding the precursors
            foreach (SearchEngine_TransferObjects.CachingObjects.Precursor currPrecursor in superRun.getPrecursors())
            {
                if (!currPrecursor.IsDecoy)
                {
                    // With protein FDR on, a precursor is kept only if Meta.WithinProteinFDR is
                    // true and ProteinGroups[0] is not a decoy; with it off, every non-decoy
                    // precursor is kept. Decoy precursors are never copied.
                    if (!withProteinFDR || (withProteinFDR && currPrecursor.Meta.WithinProteinFDR && !currPrecursor.Meta.ProteinGroups[0].IsDecoy))
                    {
                        // The precursor meta is obtained from the experiment by PICMID, charge
                        // (narrowed to byte) and PICMIDCharge, and a new precursor object for this
                        // run is built on it.
                        Genesis.TransferObjects.PrecursorMetaContainer genesisPrecursorMeta = currExperiment.getPrecursorMeta(currPrecursor.PICMID, (byte)currPrecursor.Charge, currPrecursor.PICMIDCharge);
                        Genesis.TransferObjects.Precursor genesisPrecursor = CreateGenesisPrecursor(genesisPrecursorMeta, currPrecursor.StrippedSequence.ToString(), currPrecursor.PICMID, currPrecursor.Meta.PMID);

                        // adding fragment groups (channels)
                        foreach (SearchEngine_TransferObjects.CachingObjects.FragmentGroup currFragmentGroup in currPrecursor)
                        {
                            // An existing channel on the precursor is reused, so PSMs from
                            // fragment groups with the same channel number end up in one group;
                            // otherwise a new group is created.
                            Genesis.TransferObjects.FragmentGroup genesisFragmentGroup = genesisPrecursor.findChannel((int)(currFragmentGroup.Channel));
                            if (genesisFragmentGroup == null)
                            {
                                genesisFragmentGroup = CreateFragmentGroup(genesisPrecursor, currFragmentGroup.Channel, currFragmentGroup.MonoisotopicMZ, currFragmentGroup.CMID, currFragmentGroup.Meta.MID);
                            }

                            //adding PSMs
                            foreach (SearchEngine_TransferObjects.CachingObjects.PSM currPeptide in currFragmentGroup)
                            {
                                Genesis.TransferObjects.MS2Spectra genesisPeptide = CreateGenesisPeptide(currPeptide);
                                genesisFragmentGroup.addPSM(genesisPeptide);

                                // The spectrum is attached to its group before its ions are added,
                                // since AddFragmentIonsToPeptide reaches the group through
                                // getParent() to record fragment metrics.
                                AddFragmentIonsToPeptide(ref genesisPeptide, currPeptide);    
                            }
                            genesisPrecursor.addChannel(genesisFragmentGroup);
                        }
                        run.addPrecursor(genesisPrecursor);
                    }
                }
                
            }
            currExperiment.addRun(run);

            Caching.StoreManager.ClearPSMsFromRAM(superRun);

        }
        return currExperiment;
    }

    private Genesis.TransferObjects.Experiment CreateGenesisExperiment(SearchEngine_TransferObjects.Experiment seExperiment, ProcessLayer.AnalysisProperties.AnalysisPropertiesProfileExternal speclibSettings, String benchmarkFolder)
    {
      Genesis.TransferObjects.Experiment experiment = new Genesis.TransferObjects.Experiment(seExperiment.ExperimentName);

      List<ManagedFASTAFile> fastas = new List<ManagedFASTAFile>();
      List<DigestOptions> digestOptions = new List<DigestOptions>();

      foreach (SuperRun superRun in seExperiment)
      {
        SearchEngineProcessLayer.Settings.SearchEngineAnalysisSettings saProfile = (SearchEngineProcessLayer.Settings.SearchEngineAnalysisSettings)superRun.mainSearchAnalysisProfile;
        DigestOptions digest = new DigestOptions(saProfile.getEnzymeList(), saProfile.getDigestionMode(), saProfile.getMissedCleavages(), saProfile.getMinLength(), saProfile.getMaxLength(), saProfile.getToggleMethionine());
        foreach (ManagedFASTAFile fasta in superRun.mainSearchManagedFastas)
        {
            // Pairs each FASTA with its index to look up the digest options stored at the same
            // position; a FASTA is added again only with different options. Example: two runs with
            // the same FASTA and the same digest settings give one entry, while the same FASTA
            // with a different missed-cleavage count gives two.
            var existingFastaDigest = fastas.Select((x, i) => new { x, i }).Where(x => x.x == fasta).Where(x => (digestOptions[x.i]).Equals(digest)).ToList();
          if (existingFastaDigest.Count <= 0)
          {
            fastas.Add(fasta);
            digestOptions.Add(digest);
          }
        }
      }

      // fastas and digestOptions are parallel lists, so index i of DigestOptions describes
      // ManagedFastaFiles[i].
      experiment.ManagedFastaFiles = fastas;
      experiment.DigestOptions = digestOptions.ToArray();
      experiment.AnalysisProfile = ProcessLayer.AnalysisProperties.AnalysisPropertiesProfileExternal.getDefaultProfile();
      experiment.SearchEngineUsed = ProteomicsTools.Data.SearchEngine.SearchEngine;
      experiment.AnalysisProfile = speclibSettings;

      if (seExperiment.IsBenchmark)
      {
        experiment.IsBenchmark = true;
        // Benchmark experiments get a log file at benchmarkFolder +
        // "/Log/SpecLibBenchmarkLog.txt".
        GenesisEnvironmentUtil.Util.setSpecLibKitBenchmarkFilePath(benchmarkFolder + "/Log/SpecLibBenchmarkLog.txt");
      }

      return experiment;
    }

    private LcRun CreateGenesisRun(SuperRun superRun)
    {

      LcRun newRun = new LcRun();

      runDictionary.Add(superRun.rawFilePath, newRun);

      // Both name fields take only the file-name part of the raw path; the directory part goes to
      // RawFileDirectoryPath.
      newRun.SearchEngineFileName = System.IO.Path.GetFileName(superRun.rawFilePath);
      newRun.RawFileName = System.IO.Path.GetFileName(superRun.rawFilePath);
      newRun.RawFileDirectoryPath = System.IO.Path.GetDirectoryName(superRun.rawFilePath);
      newRun.ExpFilePath = superRun.rawFilePath;
      newRun.SearchExperimentName = superRun.getParent().ExperimentName;
      newRun.InstrumentName = superRun.rawFileResults.instrument();
      string mainsearchprotease = "";
      foreach (IEnzyme enzyme in ((SearchEngineProcessLayer.Settings.SearchEngineAnalysisSettings)superRun.mainSearchAnalysisProfile).getEnzymeList())
      {
        mainsearchprotease = mainsearchprotease + enzyme.getName() + ";";
      }
      // Enzyme names are joined with a trailing ';' that is then removed; for example, enzymes A
      // and B give "A;B".
      mainsearchprotease = mainsearchprotease.Remove(mainsearchprotease.Length - 1);
      newRun.MainSearchProtease = mainsearchprotease;
      newRun.SearchEngine = ProteomicsTools.Data.SearchEngine.SearchEngine;
      newRun.Multiplicity = ((SearchEngineProcessLayer.Settings.SearchEngineAnalysisSettings)superRun.mainSearchAnalysisProfile).nrOfChannels();
      newRun.MaxMissedCleavage = ((SearchEngineProcessLayer.Settings.SearchEngineAnalysisSettings)superRun.mainSearchAnalysisProfile).getMissedCleavages();
      newRun.MainSearchVariableModifications = new HashSet<string>();
      List<string> variableModificationTitles = ((SearchEngineProcessLayer.Settings.SearchEngineAnalysisSettings)superRun.mainSearchAnalysisProfile).getVariableModifications().Select(x => x.Title).ToList();
      foreach (string varMod in variableModificationTitles)
      {
        newRun.MainSearchVariableModifications.Add(varMod);
      }

      // The scan counts are narrowed to int.
      newRun.MsCount = (int)superRun.rawFileResults.ms1Scans;
      newRun.MsMsCount = (int)superRun.rawFileResults.ms2Scans;


      newRun.FixedModification = ((SearchEngineProcessLayer.Settings.SearchEngineAnalysisSettings)superRun.mainSearchAnalysisProfile).getFixedModifications().Select(x => x.Title).ToList();

      string mainsearchfasta = "";
      foreach (string file in superRun.getFastaNames())
      {
        mainsearchfasta = mainsearchfasta + file + ";";
      }
      // Uses the same join as the protease list: FASTA names separated by ';' with no trailing
      // separator.
      mainsearchfasta = mainsearchfasta.Remove(mainsearchfasta.Length - 1);
      newRun.FastaFile = mainsearchfasta;

      newRun.MinPeptideLength = ((SearchEngineProcessLayer.Settings.SearchEngineAnalysisSettings)superRun.mainSearchAnalysisProfile).getMinLength();
      // No result directory is set for runs converted this way.
      newRun.SearchResultDirectoryPath = null;
      return newRun;
    }

    private MS2Spectra CreateGenesisPeptide(SearchEngine_TransferObjects.CachingObjects.PSM psm)
    {
        MS2Spectra genesisPeptide = new MS2Spectra();

        genesisPeptide.Ms2ScanNumber = psm.MS2ScanNumber;
        // ScanEvent is copied only when it is 0 or higher; a value of -1 or below leaves the
        // spectrum's default.
        if (psm.ScanEvent > -1)
        {
          genesisPeptide.ScanEvent = psm.ScanEvent;
        }
        // The PSM's FDR value becomes the q-value, narrowed to float like the MS1 quantity and
        // apex RT.
        genesisPeptide.QValue = (float)psm.FDR;
        genesisPeptide.Ms1Quantity = (float)psm.MS1Quantity;
        genesisPeptide.MS1ApexRT = (float)psm.MS1RT;
        // Every converted PSM is marked significant.
        genesisPeptide.Significant = true;
        genesisPeptide.isDecoy = psm.IsDecoy;
      return genesisPeptide;
    }

    private void AddFragmentIonsToPeptide(ref Genesis.TransferObjects.MS2Spectra currPeptide, SearchEngine_TransferObjects.CachingObjects.PSM psm)
    {

        foreach (SearchEngine_TransferObjects.SlimFragmentIon seFragmentIon in psm.ObservedFragments)
        {
          // Each observed fragment keeps its loss type, ion type, position and charge; the
          // measured m/z and intensity are copied afterwards.
          Genesis.TransferObjects.FragmentIon genFragmentIon = new Genesis.TransferObjects.FragmentIon(seFragmentIon.LossType, seFragmentIon.Type, seFragmentIon.Position, seFragmentIon.Charge);
          genFragmentIon.MeasuredMZ = seFragmentIon.MeasuredMZ;
          genFragmentIon.Intensity = seFragmentIon.Intensity;

          currPeptide.addFragment(genFragmentIon);
          // The theoretical m/z is not stored on the ion but recorded on the parent fragment group
          // under the ion's meta key.
          currPeptide.getParent().addFragmentMetric(genFragmentIon.Meta.MetaKey, seFragmentIon.TheoreticalMZ, true);
        }
    }

    private Genesis.TransferObjects.Precursor CreateGenesisPrecursor(Genesis.TransferObjects.PrecursorMetaContainer precursorMeta, String strippedSequence, String picmid, String pmid)
    {
      Genesis.TransferObjects.Precursor genesisPrecursor = new Genesis.TransferObjects.Precursor(precursorMeta);
      // The stripped sequence and the two molecule IDs are written into the precursor's meta
      // object, not onto the precursor itself.
      genesisPrecursor.PrecursorMeta.StrippedSequence = strippedSequence;
      genesisPrecursor.PrecursorMeta.PrimaryIsotopeCanonicalMoleculeID = picmid;
      genesisPrecursor.PrecursorMeta.PrimaryMoleculeId = pmid;

      return genesisPrecursor;
    }
    private Genesis.TransferObjects.FragmentGroup CreateFragmentGroup(Genesis.TransferObjects.Precursor currPrecursor, UInt16 channel, double monoisotopicMZ, string cmid, string mid)
    {

      // The channel meta comes from the precursor's meta, keyed by the channel number cast to
      // Int16; the m/z and molecule IDs are then set on it.
      Genesis.TransferObjects.FragmentGroup genesisFragmentGroup = new Genesis.TransferObjects.FragmentGroup(currPrecursor.PrecursorMeta.getChannelMeta((Int16)channel, true));
      genesisFragmentGroup.Meta.MonoisotopicMz = monoisotopicMZ;
      genesisFragmentGroup.Meta.CanonicalMoleculeID = cmid;
      genesisFragmentGroup.Meta.MoleculeId = mid;

      return genesisFragmentGroup;
    }
  }
}
