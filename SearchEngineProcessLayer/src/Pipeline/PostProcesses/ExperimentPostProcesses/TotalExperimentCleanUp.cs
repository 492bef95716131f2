/*
 * Final teardown of an experiment: each superrun's FULL-loading entry is removed from the
 * DataManager, then clearAll is called on the experiment and a full garbage collection is forced
 * through Util.FlushFullGC. The loop must run before clearAll because it reads the superruns
 * through the experiment.
 */
using System.Collections.Generic;
using SearchEngine_TransferObjects;
using QualityControl.QCWriter;
using QualityControl.Enums;
using ObserverLib;
using QualityControl.Utils;
using SearchEngine_TransferObjects.CachingObjects;
using ProteomicsTools.Data;
using SearchEngineProcessLayer.Caching;
using static SearchEngineProcessLayer.Caching.StoreManager;
using EnvironmentVariables;

namespace SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses
{
    class TotalExperimentCleanUp : AExperimentPostProcess
    {
        public override void abort()
        {
        }

        public override string getName()
        {
            return "Total experiment clean-up";
        }

        internal override void execute(ref Experiment exp)
        {
            foreach(var item in exp)
            {
                DataManager.Remove(item, DataManagerLoadingType.FULL);
            }
            exp.clearAll();
            Util.FlushFullGC(true, false);
        }
    }
}
