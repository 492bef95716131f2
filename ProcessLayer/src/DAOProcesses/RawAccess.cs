/*
 * Defines the scan access interface used for LC runs, plus a factory that picks the implementation
 * from the run's RawFileType. Each subclass opens its source inside Initialize, which the base
 * constructor invokes. IsValid reports whether opening succeeded, and close releases the source.
 */
using System.Collections.Generic;
using ProcessLayer.DAOProcesses.ABSciex;
using ProcessLayer.DAOProcesses.Thermo;
using Genesis.TransferObjects;
using ProcessLayer.DAOProcesses.Bruker;
using EnvironmentVariables;
using ProcessLayer.DAOProcesses.BGMS;

namespace ProcessLayer.DAOProcesses
{
    public abstract class RawAccess
    {

        protected abstract void Initialize(LcRun run);

        /// <summary>
        /// Initialize is a virtual call made before any derived constructor body runs, so it cannot
        /// rely on state that a subclass constructor body would set.
        /// </summary>
        public RawAccess(LcRun run)
        {
            this.Initialize(run);
        }

        /// <summary>
        /// Maps ABI, Thermo, Bruker and BGS to their classes; any other file type yields null, so
        /// callers must check the result before use.
        /// </summary>
        public static RawAccess getRawAccess(LcRun run)
        {
            if (run.RawFileType == EnumMassSpecFileTypes.ABI)
            {
                return new ABRawAccess(run);
            }
            else if (run.RawFileType == EnumMassSpecFileTypes.Thermo)
            {
                return new ThermoRawAccess(run);
            }else if (run.RawFileType == EnumMassSpecFileTypes.Bruker)
            {
                return new BrukerRawAccess(run);
            }else if(run.RawFileType == EnumMassSpecFileTypes.BGS)
            {
                return new BGMSRawAccess(run);
            }
            return null;
        }

        /// <summary>
        /// Gets if this instance was successfully initialized and can be queried.
        /// </summary>
        public abstract bool IsValid { get; }

        public abstract bool isCentroidedScan(int scan);

        public abstract double[,] getMS2Spectra(int scanEvent, int scan);

        public abstract double[,] getCentroidedMs2Spectra(int scanEvent, int scan);

        public abstract double getPrecursorMz(int scanEvent, int scan);

        public abstract double getGradientLength();

        public abstract void getMetaInfoFromScanNum(int scanNum, ref Dictionary<string, string> meta);
        
        public abstract void close();

        public abstract int getNumberOfScans();

        public abstract int getMsOrderForScanNumber(int i);

        public abstract bool isMS2Scan(int i);

        public abstract float getRTFromScanNumber(int i);

        public abstract double getBackgroundNoiseLevel(bool isMS1);
    }
}
