/*
 * Represents one PSM with its run and search ids, scan data, score, FDR and observed fragment
 * ions, and lets the report framework show it under its FragmentGroup. The fragments sit in an
 * OwnedList owned by the PSM. When that list is null, reading the fragments calls loadMe, which
 * reaches the SuperRun's PrecursorGroupStore through the FragmentGroup and Precursor. toByteArray
 * and the MemoryStream constructor share one field order, and SEAPSMFormat uses them for caching.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OwnedListLib;
using CachingFramework;

using ProteomicsTools.TransferObjects.BasicObjects;
using ReportableInterface;
using ReportManager.ReportAttributes;
using System.IO;
using ProteomicsTools.SpeclibCaching;



namespace SearchEngine_TransferObjects.CachingObjects
{
    [ReportableClass("PSM Report", "PSM", typeof(PSM), typeof(SlimFragmentIon), 0, "test", true, false, 1)]
    
    public class PSM : APSM, IReportable
    {

        readonly bool isDecoy;
        /// <summary>
        /// Numeric fields start at MinValue and fdr at 1. A PSM from the parameterless or the
        /// partial stream constructor keeps these values for every field it does not set.
        /// </summary>
        double score = double.MinValue;

        public byte runID;
        public byte search;

        readonly int ms2ScanNumber = int.MinValue;
        readonly int scanEvent = int.MinValue;
        readonly double measuredMZ = double.MinValue;

        readonly double ms1Quantity = double.MinValue;
        readonly double ms1RT = double.MinValue;

        readonly double fdr = 1;


        public static SEAFragmentIonFormat ionFormat = new SEAFragmentIonFormat();


        public PSM(byte runID, byte search, int ms2ScanNumber, double measuredMZ, double score, double fdr, double ms1Quantity, double ms1RT, bool isDecoy, List<SlimFragmentIon> fragments, int scanEvent = -1) {
            this.runID = runID;
            this.search = search;
            this.ms2ScanNumber = ms2ScanNumber;
            this.scanEvent = scanEvent;
            this.measuredMZ = measuredMZ;
            this.score = score;
            this.fdr = fdr;
            this.ms1Quantity = ms1Quantity;
            this.ms1RT = ms1RT;
            this.isDecoy = isDecoy;
            this.observedFragments = new OwnedList<APSM, AFragmentIon>(this);
            addFragments(fragments);
        }

        /// <summary>
        /// Leaves observedFragments unset, so the first fragment read goes through loadMe and the
        /// first addFragment creates the list.
        /// </summary>
        public PSM() {

        }



        internal void clearAll() {
            if (observedFragments != null) {
                observedFragments.Clear();
            }
        }





        public int MS2ScanNumber {
            get {
                return ms2ScanNumber;
            }
        }
        public int ScanEvent {
            get {
                return scanEvent;
            }
        }
        public double MeasuredMZ {
            get {
                return measuredMZ;
            }
        }

        public double Score {
            [ReportableValue("Score", "Score", EnvironmentVariables.SoftwareVersionType.All, ReportableInterface.ReportFormat.All, false, ReportableInterface.ReportFormat.Normal)]
            get {
                return score;
            }
        }

        public double FDR {
            get {
                return fdr;
            }
        }

        public double MS1Quantity {
            get {
                return ms1Quantity;
            }
        }

        public double MS1RT {
            get {
                return ms1RT;
            }
        }


        public bool IsDecoy {
            get {
                return isDecoy;
            }
        }



        public FragmentGroup FragmentGroup {
            get {
                return (FragmentGroup)getOwner();
            }
        }
        public Precursor Precursor {
            get {
                return this.FragmentGroup.Precursor;
            }
        }

        /// <summary>
        /// Returns a new List built by enumerating this PSM, so changing that list does not touch
        /// the owned fragment list.
        /// </summary>
        public override List<AFragmentIon> ObservedFragments {
            get {
                if (observedFragments == null) {
                    loadMe();
                }
                return this.ToList();
            }
        }

        public override IEnumerator<AFragmentIon> GetEnumerator() {
            if (observedFragments == null) {
                loadMe();
            }


            return observedFragments.GetEnumerator();
        }

        /// <summary>
        /// The PSM must be owned by a FragmentGroup with a Precursor, because the SuperRun is
        /// reached through them. The store instance returned here is not kept.
        /// </summary>
        public void loadMe() {
            PrecursorGroupStore.getInstance(this.Precursor.SuperRun);
        }

        /// <summary>
        /// Turns FDR into -log10(FDR): 0.01 gives 2, the default 1 gives 0, and 0 gives positive
        /// infinity.
        /// </summary>
        public double QScore {
            get {
                return -Math.Log10(fdr);
            }
        }

        public void addFragment(SlimFragmentIon fragment) {
            if (observedFragments == null) {
                observedFragments = new OwnedList<APSM, AFragmentIon>(this);
            }
            observedFragments.Add(fragment);
        }

        /// <summary>
        /// When the list is missing, it is created with room for fgList.Count items before they are
        /// appended.
        /// </summary>
        public void addFragments(List<SlimFragmentIon> fgList) {
            if (observedFragments == null) {
                observedFragments = new OwnedList<APSM, AFragmentIon>(this, fgList.Count);
            }
            this.observedFragments.AddRange(fgList);
        }

        #region IReportable Members

        /// <summary>
        /// Reads the record in the order toByteArray writes it. All fragments are parsed even when
        /// loadFullPSM is false, so the stream ends up past this record and the next one can be
        /// read. The partial form keeps only score and isDecoy and leaves the rest at their
        /// defaults.
        /// </summary>
        public PSM(MemoryStream stream, bool loadFullPSM = true) {
            double mscore = BinaryConverter.readDouble(stream);
            bool mIsDecoy = BinaryConverter.readBool(stream);
            double mfdr = BinaryConverter.readDouble(stream);
            byte mRunID = BinaryConverter.readByte(stream);
            byte mSearch = BinaryConverter.readByte(stream);
            int mms2ScanNumber = BinaryConverter.readInt(stream);
            int mscanEvent = BinaryConverter.readInt(stream);
            double mmeasuredMZ = BinaryConverter.readDouble(stream);
            double mms1Quantity = BinaryConverter.readDouble(stream);
            double mms1RT  = BinaryConverter.readDouble(stream);
            int countFragments = BinaryConverter.readInt(stream);
            List<AFragmentIon> fragments = new List<AFragmentIon>();
            for (int i = 0; i < countFragments; i++) {
                fragments.Add(new SlimFragmentIon(stream));
            }

            if (loadFullPSM) { 
                score = mscore;
                isDecoy = mIsDecoy;
                fdr = mfdr;
                runID = mRunID;
                search = mSearch;
                ms2ScanNumber = mms2ScanNumber;
                scanEvent = mscanEvent;
                measuredMZ = mmeasuredMZ;
                ms1Quantity = mms1Quantity;
                ms1RT = mms1RT;
                observedFragments = new OwnedList<APSM, AFragmentIon>(this, fragments.Count);
                this.observedFragments.AddRange(fragments);
            } else {
                score = mscore;
                isDecoy = mIsDecoy;
            }
        }

        /// <summary>
        /// By the sizes noted per field, 55 header bytes come before the fragments, and each
        /// fragment is written through ionFormat, which casts it to SlimFragmentIon.
        /// observedFragments is read directly, with no lazy load, so it must already be set.
        /// </summary>
        public byte[] toByteArray() {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(BinaryConverter.toByte(score)); //8
            buffer.AddRange(BinaryConverter.toByte(IsDecoy)); //1
            buffer.AddRange(BinaryConverter.toByte(fdr)); //8
            buffer.AddRange(BinaryConverter.toByte(runID)); //1
            buffer.AddRange(BinaryConverter.toByte(search)); //1
            buffer.AddRange(BinaryConverter.toByte(ms2ScanNumber)); //4
            buffer.AddRange(BinaryConverter.toByte(scanEvent)); //4
            buffer.AddRange(BinaryConverter.toByte(measuredMZ)); //8
            buffer.AddRange(BinaryConverter.toByte(ms1Quantity)); //8
            buffer.AddRange(BinaryConverter.toByte(ms1RT)); //8
            buffer.AddRange(BinaryConverter.toByte(observedFragments.Count)); //4
            foreach (var f in observedFragments) {
                buffer.AddRange(ionFormat.writeAFragmentIonToByteArray(f));
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// Enumerates through GetEnumerator, so the fragments are loaded if needed and returned as
        /// the report children.
        /// </summary>
        public List<object> getChildren(ReportableConsumer consumer) {
            return this.ToList<object>();
        }

        public object getReportableParent() {
            return this.FragmentGroup;
        }

        public bool showInReport(ReportableConsumer consumer) {
            return true;
        }

        public bool isVisibleInCurrentVersion(int softwareVersion, ReportableConsumer consumer) {
            return true;
        }

        public bool allowGrouping(ReportableConsumer consumer) {
            return false;
        }

        /// <summary>
        /// Only the GUI consumer gets a container id, which is the PSM's ID as text; any other
        /// consumer gets null.
        /// </summary>
        public string getReportableContainerId(ReportableConsumer consumer) {
            if (consumer == ReportableConsumer.GUI) {
                return ID + "";
            } else {
                return null;
            }
        }

        public Dictionary<string, string> getMetaInfo() {
            return null;
        }

        public void preApplyFilter(IValidateReportableFilter filters) {
        }

        #endregion
    }
}
