/*
 * Is the base peptide match, holding precursor scores, calibration values, MS1 retention times and
 * a byte of flag bits. It fills its fragment list lazily through loadMe. It sits under a parent
 * chain reached through getOwner, and its first three levels are used both to find the precursor
 * group store and to route log messages. The enumerator and ObservedFragments both trigger a
 * reload when the fragment list is null. MS2Spectra builds on the flags and the lazy-loading
 * pattern defined here.
 */
using System;
using System.Collections.Generic;
using ReportableInterface;
using System.ComponentModel;
using System.Xml.Serialization;
using GenesisEnvironmentUtil;
using OwnedListLib;
using ProteomicsTools.TransferObjects.BasicObjects;
using ProteomicsTools.SpeclibCaching;
using CachingFramework;
using ProteomicsTools.TransferObjects;
using System.Linq;
using Genesis.TransferObjects.Storage;
using PrecursorGroupStore = Genesis.TransferObjects.Storage.PrecursorGroupStore;

namespace Genesis.TransferObjects
{
 public class Peptide : APSM, IComparable<Peptide>
    {

        public Peptide()
            : base()
        {
            // Starts with an empty list, so a new peptide does not hit the store until
            // clearStorageItem in MS2Spectra sets it to null.
            observedFragments = new OwnedList<APSM, AFragmentIon>(this, 2);
            isDecoy = false;
        }

        /// <summary>
        /// Shared flag byte; the BSP_* constants are its bit indices, five of which are assigned
        /// here and in MS2Spectra.
        /// </summary>
        protected byte bitSet;

        private float probabilisticScore;
        private int ms2ScanNumber;
        public int Ms2ScanNumber
        {
            get { return this.ms2ScanNumber; }
            set { this.ms2ScanNumber = value; }
        }

        private int scanEvent;
        [Browsable(false)]
        public int ScanEvent
        {
            get { return this.scanEvent; }
            set { this.scanEvent = value; }
        }

        internal int getMessageChannel()
        {
            // Fails if the peptide has no owner or the owner is not a FragmentGroup.
            return getParent().getMesageChannel();
        }
        /**
         * Returns the parent fragment group for the given peptide
         * */
        public FragmentGroup getParent()
        {
            return (FragmentGroup)getOwner();
        }

        [Browsable(false)]
        public int SearchEngineMS2ID { get; set; }

        [Browsable(false)]
        public int SearchEngineMS1ID { get; set; }

        private float discreteScore;
        [Browsable(false)]
        public float DiscreteScore
        {
            get { return this.discreteScore; }
            set { this.discreteScore = value; }
        }

        public float CalibratedMassErrorPPM { get; set; }

        public float UncalibratedMassErrorPPM { get; set; }
        
        /// <summary>
        /// NaN separates "not calibrated" from a real zero difference.
        /// </summary>
        private float mzCalibrationDifference = float.NaN;
        public float MzCalibrationDifference
        {
            get
            {
                return mzCalibrationDifference;
            }
            set
            {
                mzCalibrationDifference = value;
            }
        }

        public float RtCalibrationDifference { get; set; }

        private float calibratedMz;

        public float CalibratedMz
        {
            get
            {
                return calibratedMz;

            }
            set
            {
                calibratedMz = value;
            }
        }

        private float ms1Qty;
        public float Ms1Quantity
        {
            get { return this.ms1Qty; }
            set { this.ms1Qty = value; }
        }
        
        private FragmentIon basePeak;
        public float PrecursorIntensity { get; set; }

        public FragmentIon BasePeak
        {
            get { return this.basePeak; }
            set { this.basePeak = value; }
        }

        private float ms1ApexRT;

        public float MS1ApexRT
        {
            get { return this.ms1ApexRT; }
            set { this.ms1ApexRT = value; }
        }

        private float ms1StartRT;
        public float MS1StartRT
        {
            get { return this.ms1StartRT; }
            set { this.ms1StartRT = value; }
        }

        private float ms1EndRT;
        public float MS1EndRT
        {
            get { return this.ms1EndRT; }
            set { this.ms1EndRT = value; }
        }

        public float ProbabilisticScore
        {
            get { return this.probabilisticScore; }
            set { this.probabilisticScore = value; }
        }

        protected static int BSP_APEX = 0;
        protected static int BSP_SIGNIFICANT = 1;
        protected static int BSP_ISDECOY = 2;
        protected static int BSP_INVALID = 3;
        protected static int BSP_INSILICO = 4;


        public bool isDecoy
        {
            get
            {
                return Util.getBSP1Flag(BSP_ISDECOY, this.bitSet);
            }
            set
            {
                Util.setBSP1Flag(value, BSP_ISDECOY, ref this.bitSet);
            }
        }

        public bool isInSilico
        {
            get
            {
                return Util.getBSP1Flag(BSP_INSILICO, this.bitSet);
            }
            set
            {
                Util.setBSP1Flag(value, BSP_INSILICO, ref this.bitSet);
            }
        }

        public int CompareTo(Peptide t)
        {
           // A null argument ranks below this peptide; otherwise peptides order ascending by MS1
           // quantity.
           if (t != null)
                return Ms1Quantity.CompareTo(t.Ms1Quantity);
            else
                return 1;
        }

        /// <summary>
        /// Ascending comparisons for List.Sort; neither handles null peptides.
        /// </summary>
        public static Comparison<Peptide> DiscreteScoreComparer = delegate (Peptide peptide1, Peptide peptide2)
        {
            return peptide1.DiscreteScore.CompareTo(peptide2.DiscreteScore);
        };

        public static Comparison<Peptide> ProbabilisticScoreComparer = delegate (Peptide peptide1, Peptide peptide2)
        {
            return peptide1.probabilisticScore.CompareTo(peptide2.probabilisticScore);
        };
        

        public override IEnumerator<AFragmentIon> GetEnumerator()
        {
            try
            {
                // Lazy load: the store is asked to fill the fragments before enumerating.
                if (this.observedFragments == null)
                {
                    loadMe();
                }

                return observedFragments.Cast<AFragmentIon>().GetEnumerator();
            }
            catch (Exception e)
            {
                // Errors are logged to the experiment's channel, found through the parent chain,
                // and null is returned in place of an enumerator.
                MessageLoggerNS.MessageLogger.getInstance().logLine(e.StackTrace, MessageLoggerNS.ErrorLevel.Error, MessageLoggerNS.MessageType.Exceptions, e, this.getParent().getExperiment().getMessageChannel());
            }
            return null;
        }

        public void loadMe()
        {
            // PSMFormat is static, so this assignment affects every user of the store, not only
            // this peptide.
            PrecursorGroupStore.PSMFormat = new GENAPSMFormat();
            // The store instance is chosen by the third ancestor and asked for the second, which
            // is expected to set this peptide's fragments again.
            PrecursorGroupStore.getInstance(getParent().getParent().getParent()).get(getParent().getParent());
        }
        public override List<AFragmentIon> ObservedFragments
        {
            get
            {
                if (observedFragments == null)
                {
                    loadMe();
                }
                // Returns a new list copy built by enumeration, not the owned list itself.
                return this.ToList<AFragmentIon>();
            }
        }
    }

}
