/*
 * Collects statistics for a single raw file: scan counts, timings, retention-time quartiles,
 * analyzer types and a string metadata map. The constructor zeroes the counters. The quartiles
 * default to NaN and the max-frequency fields to int.MinValue, so values never filled in stay
 * distinct from real results. Acquisition date, instrument and serial number are stored in meta
 * under the three static keys. Their accessors return the text "NaN" when a key is absent.
 */
using System.Collections.Generic;
using PelbeRex;
using CustomDataStructures;
using ProteomicsTools.Data;

namespace SearchEngine_TransferObjects
{
    ///<summary>Holds some general results that are specific to a single .raw file: contains number of ms1 and ms2 scans</summary>
    public class RawFileResults 
    {
        /// <summary>
        /// These keys are static but not readonly, so reassigning one changes the lookup key for
        /// every instance at once.
        /// </summary>
        public static string ACQUISITIONDATE = "acquisitionDate";
        public static string INSTRUMENT = "instrument";
        public static string INSTRUMENTSN = "instrumentSerialNumber";
        
        public long ms1Scans;
        public long ms2Scans;
        public long ms2FeatureScans;
        public long ms2PeakScans;
        public long ms2NoFeatureNoPeakScans;
        public long processedMS2Scans;

        public double executionTime;
        public Dictionary<int, int> featuresAndNumberOfScans;
        public OnlineNormalDistribution scanSizeDistribution;

        public double gradientLength;

        public double RTMS1Q1 = double.NaN;
        public double RTMS1Q2 = double.NaN;
        public double RTMS1Q3 = double.NaN;
        public double RTMS1Q4 = double.NaN;
        
        public double RTMS2Q1 = double.NaN;
        public double RTMS2Q2 = double.NaN;
        public double RTMS2Q3 = double.NaN;
        public double RTMS2Q4 = double.NaN;

        /// <summary>
        /// Created at declaration, so meta is usable even before the constructor body runs, and the
        /// three accessors can rely on it not being null.
        /// </summary>
        public Dictionary<string, string> meta = new Dictionary<string, string>();
        
        public MassAnalyzerType ms1MassAnalyzerType;
        public MassAnalyzerType ms2MassAnalyzerType;
        public bool ms1centroided;
        public bool ms2centroided;
        public MethodType methodType;

        public int maxFreqMS1 = int.MinValue;
        public int maxFreqMS2 = int.MinValue;

        ///<summary>Constructor. Initializes all values to 0</summary>
        public RawFileResults()
        {
            ms1Scans = 0;
            ms2Scans = 0;
            ms2FeatureScans = 0;
            ms2PeakScans = 0;
            ms2NoFeatureNoPeakScans = 0;
            processedMS2Scans = 0;
            executionTime = 0;
            featuresAndNumberOfScans = new Dictionary<int, int>();
            scanSizeDistribution = new OnlineNormalDistribution();
            gradientLength = 0;
        }

        /// <summary>
        /// Returns the string "NaN" rather than null when no date was stored, so a fresh instance
        /// yields "NaN".
        /// </summary>
        public string acquisitionDate()
        {
            if (meta.ContainsKey(ACQUISITIONDATE))
                return meta[ACQUISITIONDATE];
            return "NaN";
        }

        public string instrument()
        {
            if (meta.ContainsKey(INSTRUMENT))
                return meta[INSTRUMENT];
            return "NaN";
        }

        public string instrumentSN()
        {
            if (meta.ContainsKey(INSTRUMENTSN))
                return meta[INSTRUMENTSN];
            return "NaN";
        }
    }

}
