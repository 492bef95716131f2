/*
 * Builds or reuses the peptide search space of a super run: the main space, or a smaller
 * calibration space when the constructor flag is set. executeSuperRun narrows a copy of the
 * settings and hashes it with the global settings and FASTA names into an ID. It stores that ID on
 * the run and looks it up in SearchSpaceManagerStrategy.searchSpaceManager. On a miss it calls
 * CreateDigestManager, CreateSearchSpace and ModifyAllProteins, in that order, before reading the
 * results; on a hit it reads them from the registered manager. Only the main variant sets
 * run.mainSearchFasta.
 */
using System;
using MessageLoggerNS;
using System.Linq;
using Digestion;
using SearchEngineProcessLayer.Pipeline.CustomObserverMessages;
using SearchEngineProcessLayer.Settings;
using ObserverLib;
using ProteomicsTools.TransferObjects;
using ProteomicsTools.TransferObjects.Digest;
using EnvironmentVariables;
using SearchEngineProcessLayer.SearchSpaceSpanning;
using SearchEngine_TransferObjects;

namespace SearchEngineProcessLayer.Pipeline.PreProcesses.SuperRunPreProcesses
{
    public class SearchSpaceCreation :AbstractSuperRunPreProcess
    {
        /// <summary>
        /// Chosen once at construction; every branch of executeSuperRun (log text, settings
        /// narrowing, which ID field is set, FASTA assignment, GUI message) follows it.
        /// </summary>
        private bool calibrationSearchSpace;

        public SearchSpaceCreation(bool calibrationSearchSpace):base()
        {
            this.calibrationSearchSpace = calibrationSearchSpace;
        }

        internal override void executeSuperRun(ref SuperRun run, int runNr)
        {
            if (calibrationSearchSpace)
            {
                MessageLogger.getInstance().logLine("CREATE CALIBRATION SEARCH SPACE", ErrorLevel.IMPORTANT, MessageType.INFO, null, run.getChannel());
            }
            else
            {
                MessageLogger.getInstance().logLine("CREATE SEARCH SPACE", ErrorLevel.IMPORTANT, MessageType.INFO, null, run.getChannel());
            }

            // The narrowing below is applied to the object returned by copy(). These narrowed
            // settings feed both the ID hash and the digestion.
            var searchSettings = ((SearchEngineAnalysisSettings)run.mainSearchAnalysisProfile.copy());
            if (calibrationSearchSpace)
            {
                // Calibration space is narrowed to at most one variable modification, and
                // optionally to specific digestion, which keeps it smaller than the main space.
                searchSettings.setMaxVarMods(1);
                if (searchSettings.getSpecificityCalSearc())
                {
                    searchSettings.setDigestionMode(DigestionMode.FULLY_SPECIFIC);
                }
            }
            // The ID is computed after the calibration narrowing, so the narrowed values take part
            // in it. Runs whose inputs give the same ID share one registered manager instead of
            // digesting again.
            String searchSpaceID = SearchSpaceManager.getHash(searchSettings, SearchEngineGlobalSettings.getInstance(), run.getFastaNames());

            // Each variant keeps its own ID field; later processes fetch the matching manager
            // through it, as the calibration searches do with calibrationSearchSpaceID for their
            // temporary FDR.
            if (calibrationSearchSpace)
            {                
                run.calibrationSearchSpaceID = searchSpaceID;
            }
            else
            {
                run.searchSpaceID = searchSpaceID;
            }

            // Reuse path: the results, and for the main space the FASTA, come from the already
            // registered manager, so no digestion is done for this run.
            if (SearchSpaceManagerStrategy.searchSpaceManager.ContainsKey(searchSpaceID))
            {
                run.searchSpaceResults = ((SearchSpaceManager)SearchSpaceManagerStrategy.getSearchSpaceManager(searchSpaceID)).getSearchSpaceResults();
                if (!calibrationSearchSpace)
                {
                    run.mainSearchFasta = (Fasta)((SearchSpaceManager)SearchSpaceManagerStrategy.getSearchSpaceManager(searchSpaceID)).currentSearchSpaceFactory.digestManager.getFasta();
                }
            }
            else
            {
                MessageLogger.getInstance().logLine("Collecting search space parameters...", ErrorLevel.IMPORTANT, MessageType.INFO, null, run.getChannel());

                // Miss path: the DigestManager is built first because CreateSearchSpace hands it
                // to the modified search space factory. ModifyAllProteins runs before the results
                // are read.
                DigestManager digestManager = CreateDigestManager(searchSettings, run.mainSearchManagedFastas);
                if (!calibrationSearchSpace)
                {
                    run.mainSearchFasta = (Fasta)digestManager.getFasta();
                }

                SearchSpaceManager searchSpaceManager = CreateSearchSpace (run, run.rawFilePath, searchSpaceID,searchSettings, digestManager);

                MessageLogger.getInstance().logLine("Creating the search space...", ErrorLevel.IMPORTANT, MessageType.INFO, null, run.getChannel());
                searchSpaceManager.ModifyAllProteins();
                run.searchSpaceResults = searchSpaceManager.getSearchSpaceResults();
            }

            // The message is sent on both the reuse and the miss path; only its text tells the two
            // variants apart.
            if (!calibrationSearchSpace)
            {
                notifyAll(new UpdateGUIMessage(run, "Search space created", this));
            }
            else
            {
                notifyAll(new UpdateGUIMessage(run, "Calibration search space created", this));
            }
        }

        public override void abort()
        {
            //Nothing to do here
        }

        public override string getName()
        {
            return "Creating search space...";
        }

        
        /// <summary>
        /// Wraps all given managed FASTA files into one Fasta, then calls clearCache on each file.
        /// Builds DigestOptions from the enzyme list, digestion mode, missed cleavages, length
        /// bounds and methionine toggle of the given settings, and returns a manager with a new
        /// DJB2 instance.
        /// </summary>
        public DigestManager CreateDigestManager(SearchEngineAnalysisSettings analysisSettings, ProteomicsTools.TransferObjects.ManagedFASTAFile[] fastas) {
            Fasta fasta = new Fasta(fastas.ToList());

            foreach (var f in fastas) {
                f.clearCache();
            }

            DigestOptions digestOpts = new DigestOptions(
                analysisSettings.getEnzymeList(),
                analysisSettings.getDigestionMode(),
                analysisSettings.getMissedCleavages(),
                analysisSettings.getMinLength(),
                analysisSettings.getMaxLength(),
                analysisSettings.getToggleMethionine());

            return new DigestManager(fasta, digestOpts, new DJB2());
        }



        /// <summary>
        /// Builds a ModifiedSearchSpaceFactory from the fixed, label and variable modifications and
        /// registers it under searchSpaceID. The caller still has to call ModifyAllProteins on the
        /// returned manager.
        /// </summary>
        public SearchSpaceManager CreateSearchSpace(SuperRun run, String rawFile, String searchSpaceID, SearchEngineAnalysisSettings analysisSettings, DigestManager digestManager) {
            
            ModifiedSearchSpaceFactory modifiedSearchSpaceFactory = new ModifiedSearchSpaceFactory(
                analysisSettings.getFixedModifications(),
                analysisSettings.getLabels(),
                analysisSettings.getVariableModifications(),
                analysisSettings.getMaxVar(),
                digestManager);

            //We set the initial N to reduce memory requirements.
            int initialN = 0;
            // A setting of -1 picks the initial N from the variable modification count plus
            // getMaxVar, and from the digestion mode; tiers are tested top down. For example, 12
            // mods with max 4 (16), or any nonspecific digestion, gives 50. 8 plus 3 (11), or a
            // semi mode, gives 250. 4 plus 2 (6) gives 5000, and 3 plus 2 (5) with any other mode
            // gives 10000.
            if (analysisSettings.getInitialN() == -1)
            {
                if ((analysisSettings.getVariableModifications().Length + analysisSettings.getMaxVar() > 15 ||
                    analysisSettings.getDigestionMode() == DigestionMode.NONSPECIFIC))
                {
                    initialN = 50;
                }
                else if ((analysisSettings.getVariableModifications().Length + analysisSettings.getMaxVar() > 10 ||
                         analysisSettings.getDigestionMode() == DigestionMode.SEMIAMBIGUOUS ||
                         analysisSettings.getDigestionMode() == DigestionMode.HALFSEMISPECSTRICT ||
                         analysisSettings.getDigestionMode() == DigestionMode.HALFSEMISPEC))
                {
                    initialN = 250;
                }
                else if (analysisSettings.getVariableModifications().Length + analysisSettings.getMaxVar() > 5)
                {
                    initialN = 5000;
                }
                else
                {
                    initialN = 10000;

                }
            }
            else
            {
                // Any other value, including zero, is used exactly as given.
                initialN = analysisSettings.getInitialN();
            }
            // The memory restriction is cast to uint, so a negative setting wraps to a very large
            // value. Initial N stays adaptive unless fixInitialN is set. The statistics of the
            // search space (testing mode) are collected, since the run's summary shows them.
            return SearchSpaceManager.addSearchSpaceManager(searchSpaceID, modifiedSearchSpaceFactory, (uint)analysisSettings.getMemoryRestrictionSS(), !analysisSettings.getFixInitialN(), initialN, analysisSettings.getAddDecoy(), analysisSettings.getSpecialAAsForDecoy(), true);

        }
        
    }
}
