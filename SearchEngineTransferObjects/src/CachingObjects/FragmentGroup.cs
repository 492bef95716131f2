/*
 * Holds the PSMs of one channel under a Precursor, which owns the group and serves as its report
 * parent. A null PSM list means "not loaded": clearStorageItem sets it to null, and the next
 * enumeration calls LoadMe, which hands loading to the owning Precursor. clearAll only empties the
 * list, so that reload does not happen. Decoy state, report visibility and the container ID are
 * all derived from the loaded PSMs, the meta object and the owner's charge. FragmentGroupMeta
 * carries the channel number, fixed at construction, plus settable m/z and ID strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using OwnedListLib;
using ReportableInterface;
using ReportManager.ReportAttributes;

namespace SearchEngine_TransferObjects.CachingObjects
{
    //stores all the PSMs per posttranslationally modified Peptide and Channel
    //has access to the corresponding Precursor through the Precursor objects hierarchy parent
    //internally uses a list for memory efficience.
    [ReportableClass("Fragment Group Report", "Fragment Group", typeof(FragmentGroup), typeof(PSM), 0, "REPORT_TRANSITIONGROUP_ICO", true)]
    public class FragmentGroup : AOwnedItem, IOwner, IEnumerable<PSM>, IReportable
    {
        private FragmentGroupMeta meta;
        /// <summary>
        /// Null means the PSMs are unloaded, not that the group has none.
        /// </summary>
        private OwnedList<FragmentGroup, PSM> observedPSMs;

        public FragmentGroup(FragmentGroupMeta meta)
        {
            this.meta = meta;
            this.observedPSMs = new OwnedList<FragmentGroup, PSM>(this, -1);
        }

        internal void clearAll()
        {
            if (observedPSMs != null)
            {
                this.observedPSMs.Clear();
            }
        }

        public void LoadMe()
        {
            Precursor.LoadMe();
        }
        /// <summary>
        /// Recreates the list when it was released, so adding after clearStorageItem works without
        /// a reload.
        /// </summary>
        public void addPSM(PSM p)
        {
            if (observedPSMs == null)
            {
                observedPSMs = new OwnedList<FragmentGroup, PSM>(this, -1);
            }
            observedPSMs.Add(p);
        }
        public void addPSMs(List<PSM> psmList)
        {
            if (observedPSMs == null)
            {
                this.observedPSMs = new OwnedList<FragmentGroup, PSM>(this, psmList.Count);
            }
            observedPSMs.AddRange(psmList);
        }

        /// <summary>
        /// Returns null while unloaded, so Precursor.getCachedPrecursor caches an empty group
        /// instead of forcing a load.
        /// </summary>
        public List<PSM> getPSMsForCaching()
        {
            if (observedPSMs != null)
            {
                return this.ToList();
            }
            return null;
        }

        /// <summary>
        /// The list is re-sorted after each removal, so the order of the remaining PSMs is whatever
        /// OwnedList's sort produces.
        /// </summary>
        public void removeItem(AOwnedItem item)
        {
            observedPSMs.Remove((PSM)item);
            observedPSMs.Sort();
        }

        public IEnumerator<PSM> GetEnumerator()
        {
            if (observedPSMs == null)
            {
                // Loading goes through the owning Precursor; it is expected to fill observedPSMs,
                // which is enumerated straight after.
                LoadMe();
            }
            return observedPSMs.Cast<PSM>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public FragmentGroupMeta Meta { get => meta; }
        public UInt16 Channel { get => meta.Channel; }
        public double MonoisotopicMZ { get => meta.MonoisotopicMZ;}
        public string CMID { get=>meta.CMID;}
        /// <summary>
        /// Owner charge is appended after a dot: CMID "ABC" with charge 2 gives "ABC.2". A group
        /// without an owner Precursor cannot produce this.
        /// </summary>
        public string CMIDCharge { get => CMID+"."+ this.Precursor.Charge;}

        public bool IsDecoy
        {
            get
            {
                // Only the first PSM decides; an empty or unloaded group counts as target.
                return observedPSMs != null && observedPSMs.Count>0 && observedPSMs[0].IsDecoy;
            }
        }

        public Precursor Precursor { get => (Precursor)base.getOwner(); }
        public PSM this[int index1]
        {
            get
            {
                // Any() enumerates, so reading through the indexer can trigger a load. The setter
                // does not, and needs a loaded list.
                if (this.Any())
                {
                    return observedPSMs[index1];
                }
                return null;
            }
            set
            {
                observedPSMs[index1] = value;
            }
        }

        /// <summary>
        /// Unlike GetEnumerator, this never loads; it returns null while unloaded, so callers must
        /// have loaded the group first.
        /// </summary>
        public List<PSM> getPSMs()
        {
            if (observedPSMs == null)
            {
                return null;
            }
            return observedPSMs.ToList();
        }

        public bool Invalid { get => false; }

        public void clearStorageItem()
        {
            this.clearAll();
            this.observedPSMs = null;
        }

        /// <summary>
        /// Returns no children for the to-string consumer; for other consumers it enumerates, which
        /// may load the PSMs.
        /// </summary>
        public List<object> getChildren(ReportableConsumer consumer)
        {
            if(consumer == ReportableConsumer.TOSTRINGCONSUMER) return null;
            return this.ToList<object>();
        }

        public object getReportableParent()
        {
            return this.Precursor;
        }

        public bool showInReport(ReportableConsumer consumer)
        {
            // Because Invalid is always false, this hides only decoy groups, and only for the
            // to-string consumer.
            if (consumer == ReportableConsumer.TOSTRINGCONSUMER)return !IsDecoy && !Invalid; 
            return !Invalid;
        }

        public bool isVisibleInCurrentVersion(int softwareVersion, ReportableConsumer consumer)
        {
            return true;
        }

        public bool allowGrouping(ReportableConsumer consumer)
        {
            return false;
        }

        public string getReportableContainerId(ReportableConsumer consumer)
        {
            return CMIDCharge;
        }

        public Dictionary<string, string> getMetaInfo()
        {
            return null;
        }

        public void preApplyFilter(IValidateReportableFilter filters)
        {
        }
    }



    public class FragmentGroupMeta
    {
        private UInt16 channel;
        private string cmid;
        private string mid;
        private double monoisotopicMZ;

        public FragmentGroupMeta(UInt16 id)
        {
            this.channel = id;
        }
        public UInt16 Channel { get => channel; }
        public double MonoisotopicMZ { get => monoisotopicMZ; set => monoisotopicMZ = value; }
        public string CMID { get => cmid; set => cmid = value; }
        public string MID { get => mid; set => mid = value; }
    }
}
