/*
 * Represents one run owned by a SuperRun. It holds the run's mass calibrations, search results and
 * summary counts. PSM queries walk the owner's precursors and keep only PSMs whose runID equals
 * this run's byte index. Run reaches SuperRun and then Experiment by casting the AOwnedItem owner,
 * so a Run must be owned by a SuperRun before getParent, getExperiment, getChannel or the PSM
 * queries are called. The count and timing properties read resultsInNumbers, calibrationResults
 * and searchResultsPerSearch, which the constructor leaves unset, so those must be assigned first.
 */
using CustomDataStructures;
using OwnedListLib;
using ProteomicsTools.TransferObjects.Digest;
using EnvironmentVariables;
using MassRecalibrationLibrary;
using System.Collections.Generic;
using System.Linq;
using SearchEngine_TransferObjects.CachingObjects;

namespace SearchEngine_TransferObjects
{
    public class Run : AOwnedItem
    {
        // the following 3 calibration parameters are set in this object during the calibration process
        public AMassRecalibration m1MassCalibration;
        public AMassRecalibration m2MassCalibration;
        public CalibrationResults calibrationResults;

        public object searchAlgorithm;
        public SearchResults[] searchResultsPerSearch;
        public ResultsInNumbers resultsInNumbers;
               
        // indexing, but not unique as variableModifications can differ per run, it is okay if both of them are a 1
        // index is a number between 0 and the total number of tags in the experiment
        public byte index;
        public double precWindowCenter;

        // if you change the arguments of the constructor, take a look at the method SearchMethods.loadSingleRun
        public Run(int index, double precWindowCenter, MassAnalyzerType ms1MassAnalyzer, MassAnalyzerType ms2MassAnalyzer)
        {
            // Each level starts with the default calibration for its own analyzer type, so ms1 and
            // ms2 can differ before any calibration result replaces them.
            this.m1MassCalibration = AMassRecalibration.getDefaultCalibrationObject(ms1MassAnalyzer,
                            EnumMassSpecFileTypes.Specific);
            this.m2MassCalibration = AMassRecalibration.getDefaultCalibrationObject(ms2MassAnalyzer,
                            EnumMassSpecFileTypes.Specific);

            // The cast keeps only the low 8 bits of the int, so 257 becomes 1. Indices must stay
            // within 0 to 255 to match psm.runID correctly.
            this.index = (byte)index;
            this.precWindowCenter = precWindowCenter;
        }

        /// <summary>Get owner (a wrapper function as AOwnedItem cannot be casted to SuperRun from Run)</summary>
        public SuperRun getParent()
        {
            return (SuperRun)this.getOwner();
        }

        public Experiment getExperiment()
        {
            return ((SuperRun)this.getOwner()).getParent();
        }

        public int getChannel()
        {
            return getParent().getChannel();
        }

        /// <summary>
        /// Builds a new list on each call by scanning every precursor of the parent SuperRun and
        /// keeping target PSMs of this run. With withinProteinFDR set, it also requires the
        /// precursor's WithinProteinFDR flag.
        /// </summary>
        public List<PSM> PSMs(bool withinProteinFDR = false)
        {
            List<PSM> ret = new List<PSM>();
            foreach (Precursor p in getParent().getPrecursors())
            {
                if (withinProteinFDR)
                {
                    ret.AddRange(p.getPSMs().Where(psm => psm.runID == this.index && psm.IsDecoy == false && psm.Precursor.Meta.WithinProteinFDR));
                }
                else
                {
                    ret.AddRange(p.getPSMs().Where(psm => psm.runID == this.index && psm.IsDecoy == false));
                }
            }
            return ret;
        }

        /// <summary>
        /// Mirrors PSMs but keeps only decoy PSMs of this run, with the same optional protein-FDR
        /// filter.
        /// </summary>
        public List<PSM> decoyPSMs(bool withinProteinFDR = false)
        {
            List<PSM> ret = new List<PSM>();
            foreach (Precursor p in getParent().getPrecursors())
            {
                if (withinProteinFDR)
                {
                    ret.AddRange(p.getPSMs().Where(psm => psm.runID==this.index && psm.IsDecoy && psm.Precursor.Meta.WithinProteinFDR));
                }
                else
                {
                    ret.AddRange(p.getPSMs().Where(psm => psm.runID==this.index && psm.IsDecoy));
                }
            }
            return ret;
        }

        public int NrOfPSMs
        {
            get { return resultsInNumbers.PSMs; }
        }

        public int NrOfStrippedSequences
        {
            get { return resultsInNumbers.strippedSequences; }
        }

        public int NrOfModifiedSequences
        {
            get { return resultsInNumbers.modifiedPeptides; }
        }

        public int NrOfPrecursors
        {
            get { return resultsInNumbers.precursors; }
        }

        public double ExecutionTimeCalibrationSearch
        {
            get { return calibrationResults.executionTime; }
        }

        /// <summary>
        /// Reads the first search result, so it throws when searchResultsPerSearch is empty.
        /// </summary>
        public double ExecutionTimeFirstSearch
        {
            get { return searchResultsPerSearch[0].executionTime; }
        }

        /// <summary>
        /// Sums execution times from index 1 onward. A run with a single search therefore yields 0.
        /// </summary>
        public double ExecutionTimeOtherSearches
        {
            get
            {
                double ret = 0;
                for (int i = 1; i < searchResultsPerSearch.Length; i++)
                {
                    ret += searchResultsPerSearch[i].executionTime;
                }
                return ret;
            }
        }
    }

}
