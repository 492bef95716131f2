/*
 * Builds test search spaces from a settings profile plus one FASTA file, and counts how many
 * single-modified peptides the enumerator derives from the stored modified peptides. Each public
 * builder initializes the enzyme and modification singletons, loads the profile and wraps the
 * FASTA and raw file in a run. It then hands the run to a private overload that hashes an
 * identifier, digests the FASTA, creates the search space and modifies all proteins. The manager
 * returned this way is the kind of input DoCounting walks bucket by bucket.
 */
using Digestion;
using Digestion.Enzyme;
using EnvironmentVariables;
using ModificationDesigner;
using ProteomicsTools.TransferObjects;
using PropertiesManagerNS;
using SearchEngine_TransferObjects;
using SearchEngineEnvironmentUtil;
using SearchEngineProcessLayer.Searching.IMPG_Enumeration;
using SearchEngineProcessLayer.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Util = SearchEngineEnvironmentUtil.Util;

namespace SearchEngineProcessLayer.TestClasses
{
    public class SearchSpaceSize
    {
        /// <summary>
        /// Reads every bucket's stored modified peptides and asks the enumerator for all
        /// single-modified variants of each. It sums the base count and the variant count in
        /// unsigned 64-bit counters.
        /// </summary>
        public void DoCounting(SearchSpaceManager ssm)
        {
            PeptideEnumerationFaster enu = new PeptideEnumerationFaster(ssm);

            ulong numberofmodpeps = 0;
            ulong numberofsinglemodpeps = 0;

            for(int i = 0; i < ssm.numberOfBuckets; i++)
            {
                // Each bucket is fully materialized as a list before enumeration, so memory use
                // follows the size of the current bucket.
                List<ModifiedPeptide> mps = ssm.ReadModifiedPeptideFile(i).Cast<ModifiedPeptide>().ToList();

                for(int j = 0; j < mps.Count; j++)
                {
                    ModifiedPeptide currentMP = mps[j];

                    List<IPeptide> singlemodifiedpeps = enu.CreateAllSingleModifiedPeptides(currentMP);
                    numberofmodpeps++;
                    numberofsinglemodpeps += (ulong)singlemodifiedpeps.Count;

                    

                    // j restarts at zero in every bucket. The progress line and the forced full
                    // garbage collection therefore fire at each bucket's first peptide and then at
                    // j = 100000, 200000 and so on.
                    if((j % 100000) == 0)
                    {
                        Console.WriteLine("Processed " + j + " modified peptides of " + mps.Count + " in bucket " + i);
                        EnvironmentVariables.Util.FlushFullGC();
                    }
                    singlemodifiedpeps.Clear();
                }
                


            }

            Console.WriteLine("Number of modified peptides: " + numberofmodpeps);
            Console.WriteLine("Number of single modified peptides: " + numberofsinglemodpeps);   
        }

        /// <summary>
        /// Sets up the enzyme and modification singletons, loads the profile and pairs one FASTA
        /// with a raw file in a run whose analysis schema is that profile. The search space is then
        /// created from the run alone; the experiment wrapping it is not passed on.
        /// </summary>
        public SearchSpaceManager CreatePhosphoSearchSpace()
        {
            string settingsFile = "C:\\Users\\jane.doe\\AppData\\Roaming\\SearchEngine\\settings\\Phospho.prop";
            EnzymeManager.buildInstance(Util.getDataDirPath());
            StreamReader sr = Util.getModificationReader();
            string modificationsRepositoryPath = Util.getModificationsRepositoryPath();
            ModificationManager.buildInstance(modificationsRepositoryPath, sr);
            List<ManagedFASTAFile> phosphoFastas = new List<ManagedFASTAFile>() { new ManagedFASTAFile("C:\\Users\\jane.doe\\AppData\\Roaming\\SearchEngine\\fasta\\20161206_085931_1000Human.bgsfasta", true) };

            string rawfile = "E:\\GSDS SG\\B_D140314_SGSDSsample1_R01_MSG_T0.raw";

            SearchEngineAnalysisSettings profile = (SearchEngineAnalysisSettings)AbstractPropertiesProfile.load(settingsFile);

            SuperRun exrun = new SuperRun(phosphoFastas, rawfile, 1);
            exrun.setAnalysisSchema(profile);

            List<SuperRun> runs = new List<SuperRun>() { exrun };
            Experiment experiment = new Experiment("Phospho", runs);
           
            return CreatePhosphoSearchSpace(exrun);
        }

        /// <summary>
        /// The identifier hashes the analysis schema, the global settings and the FASTA names, so a
        /// change in any of them gives a different search space ID. The digest manager's combined
        /// Fasta is stored on the run before the search space is created, and ModifyAllProteins is
        /// called on the finished manager.
        /// </summary>
        private SearchSpaceManager CreatePhosphoSearchSpace(SuperRun run)
        {
            SearchEngineAnalysisSettings analysisSchema = (SearchEngineAnalysisSettings)run.mainSearchAnalysisProfile;
            
            string searchSpaceIdentifier = SearchSpaceManager.getHash(analysisSchema,
                SearchEngineGlobalSettings.getInstance(),                
                run.getFastaNames());

            // note the digest process does not use thread pooling, and thus the imprecise haskey is not used.
            DigestManager digestManager = CreateDigestManager(analysisSchema,
                                                              run.mainSearchManagedFastas);

            run.mainSearchFasta = (Fasta)digestManager.getFasta();

            // B) create searchspace
            SearchSpaceManager searchSpaceManager = CreateSearchSpace(run,
                                                                      run.rawFilePath,
                                                                      searchSpaceIdentifier,
                                                                      analysisSchema,digestManager);


            searchSpaceManager.ModifyAllProteins();

            return searchSpaceManager;
        }

        /// <summary>
        /// Same setup as the phospho builder, differing only in the settings profile and the FASTA
        /// file it loads.
        /// </summary>
        public SearchSpaceManager CreateBigSearchSpace()
        {
            string settingsFile = "C:\\Users\\jane.doe\\AppData\\Roaming\\SearchEngine\\settings\\TELVOTRO Factory Settings.prop";
            EnzymeManager.buildInstance(Util.getDataDirPath());
            StreamReader sr = Util.getModificationReader();
            string modificationsRepositoryPath = Util.getModificationsRepositoryPath();
            ModificationManager.buildInstance(modificationsRepositoryPath, sr);
            List<ManagedFASTAFile> bigFastas = new List<ManagedFASTAFile>() { new ManagedFASTAFile("C:\\Users\\jane.doe\\AppData\\Roaming\\SearchEngine\\fasta\\20161130_134444_UniProtAl.bgsfasta", true) };

            string rawfile = "E:\\GSDS SG\\B_D140314_SGSDSsample1_R01_MSG_T0.raw";

            SearchEngineAnalysisSettings profile = (SearchEngineAnalysisSettings)AbstractPropertiesProfile.load(settingsFile);

            SuperRun exrun = new SuperRun(bigFastas, rawfile, 1);
            exrun.setAnalysisSchema(profile);

            List<SuperRun> runs = new List<SuperRun>() { exrun };
            Experiment experiment = new Experiment("Big", runs);       
            return CreateBigSearchSpace(exrun);
        }

        /// <summary>
        /// Identical in every step to the phospho overload; only the run passed in differs.
        /// </summary>
        private SearchSpaceManager CreateBigSearchSpace(SuperRun run)
        {
            SearchEngineAnalysisSettings analysisSchema = (SearchEngineAnalysisSettings)run.mainSearchAnalysisProfile;

            string searchSpaceIdentifier = SearchSpaceManager.getHash(analysisSchema,
                SearchEngineGlobalSettings.getInstance(),
                run.getFastaNames());

            // note the digest process does not use thread pooling, and thus the imprecise haskey is not used.
            DigestManager digestManager = CreateDigestManager(analysisSchema,
                                                              run.mainSearchManagedFastas);

            run.mainSearchFasta = (Fasta)digestManager.getFasta();

            // B) create searchspace
            SearchSpaceManager searchSpaceManager = CreateSearchSpace(run,
                                                                      run.rawFilePath,
                                                                      searchSpaceIdentifier,
                                                                      analysisSchema,digestManager);

            searchSpaceManager.ModifyAllProteins();

            return searchSpaceManager;
        }

        /// <summary>
        /// Builds one Fasta over all given files and clears each file's cache only after that
        /// construction. Digestion is configured entirely from the settings: enzymes, mode, missed
        /// cleavages, length bounds and the methionine toggle, with DJB2 as the hash handed to the
        /// digest manager.
        /// </summary>
        private DigestManager CreateDigestManager(SearchEngineAnalysisSettings analysisSettings, ManagedFASTAFile[] fastas)
        {
            Fasta fasta = new Fasta(fastas.ToList<ManagedFASTAFile>());
            foreach (ManagedFASTAFile f in fastas) { f.clearCache(); } // clear cache memory of fasta

            DigestOptions digestOptions =
                new DigestOptions(
                    analysisSettings.getEnzymeList(),
                    analysisSettings.getDigestionMode(),
                    analysisSettings.getMissedCleavages(),
                    analysisSettings.getMinLength(),
                    analysisSettings.getMaxLength(),
                    analysisSettings.getToggleMethionine()
                );


            DigestManager digestManager = new DigestManager(fasta, digestOptions,new ProteomicsTools.TransferObjects.Digest.DJB2(), true);

            return digestManager;
        }

        /// <summary>
        /// Creates the modified-search-space factory from the fixed, label and variable
        /// modifications plus the maximum variable count. It then picks an initial size and
        /// registers the manager under the search space ID with the memory limit and decoy
        /// settings.
        /// </summary>
        private SearchSpaceManager CreateSearchSpace(SuperRun run, String rawFile, String searchSpaceID, SearchEngineAnalysisSettings analysisSettings, DigestManager digestManager)
        {
            ModifiedSearchSpaceFactory mssFactory = new ModifiedSearchSpaceFactory(analysisSettings.getFixedModifications(), analysisSettings.getLabels(), analysisSettings.getVariableModifications(), analysisSettings.getMaxVar(), digestManager);
            int startSize = 0;
            // An initial N of -1 means the size is chosen heuristically; any other value is used
            // as configured.
            if (analysisSettings.getInitialN() == -1)
            {
                // With n = number of variable modifications + maximum variable count, the tests
                // run from largest space to smallest, so an unspecific digest always gets 50 even
                // when n is small. Example: 4 variable modifications with a maximum of 3 give n =
                // 7, which yields 5000 when the mode is none of the ones checked here. With n =
                // 12, or with a semi-tryptic digest, the result would be 250.
                if (analysisSettings.getVariableModifications().Length + analysisSettings.getMaxVar() > 15
                    || analysisSettings.getDigestionMode() == DigestionMode.Unspecific)
                { // empiric formula ;)
                    startSize = 50;
                }
                else if (analysisSettings.getVariableModifications().Length + analysisSettings.getMaxVar() > 10
                    || analysisSettings.getDigestionMode() == DigestionMode.HalfTryptic
                    || analysisSettings.getDigestionMode() == DigestionMode.NoCleavage
                    || analysisSettings.getDigestionMode() == DigestionMode.SemiTryptic)
                {
                    startSize = 250;
                }
                else if (analysisSettings.getVariableModifications().Length + analysisSettings.getMaxVar() > 5)
                {
                    startSize = 5000;
                }
                else
                {
                    // n of 5 or less, with none of the listed digestion modes, gets the largest
                    // start size.
                    startSize = 10000;
                }
            }
            else
            {
                startSize = analysisSettings.getInitialN();
            }
            
            return SearchSpaceManager.addSearchSpaceManager(searchSpaceID,
                                 mssFactory,
                                 (uint)analysisSettings.getMemoryRestrictionSS(),
                                 !analysisSettings.getFixInitialN(),
                                 startSize,
                                 analysisSettings.getAddDecoy(),
                                 analysisSettings.getSpecialAAsForDecoy(),true);
        }
     }
}
