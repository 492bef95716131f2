/*
 * Sets each precursor's observed iRT from the kit iRT values collected for it within one LC run.
 * With more than two values the 0.5 quantile is used, two values give their mean, and a single
 * value is used as it is. A null or empty list leaves ObservediRT unchanged.
 */
using Genesis.TransferObjects;
using ProcessLayer.Pipeline.ExperimentProcesses;
using System.Linq;
using PelbeRex.Stats;
using GenesisEnvironmentUtil;

namespace ProcessLayer.Pipeline.RunProcesses
{
    public class CalculateKitBasediRT : AbstractRunProcess
    {
        private const int IRT_KIT_VERSION = 5;

        internal override bool execute(ref LcRun run, int runNr)
        {
            foreach(Precursor prec in run)
            {
                // abort only sets the flag; the loop stops at the next precursor, and execute then
                // returns false.
                if (abortProcess)
                    break;

                if (prec.kitIRTList != null && prec.kitIRTList.Count > 2)
                {
                    prec.ObservediRT = (float)Stats.quantile(prec.kitIRTList, 0.5);
                }
                else if(prec.kitIRTList != null && prec.kitIRTList.Count == 2)
                {
                    // For example, 10 and 14 give 12.
                    prec.ObservediRT = prec.kitIRTList.Average();
                }
                else if(prec.kitIRTList != null && prec.kitIRTList.Count == 1)
                {
                    prec.ObservediRT = prec.kitIRTList[0];
                }
            }
           
            return !abortProcess;
        }

        #region AbstractRunProcess member functions


        public override void abort()
        {
            abortProcess = true;
        }

        public override string getName()
        {
            return "Averaging iRT...";
        }

        public override bool allowBroadcast()
        {
            //Check for IrtKitNumVersion versioning.
            int programVers = (int)Util.SOFTWAREVERSION;
            // True only for software versions of 5 or higher.
            if(programVers >= IRT_KIT_VERSION)
            {
                return true;
            }else
                return false;
        }
        #endregion
    }
}
