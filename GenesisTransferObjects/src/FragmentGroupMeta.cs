/*
 * Keeps per-fragment-ion metrics for one chromatogram channel, keyed by integer fragment id. Ions
 * enter through addFragmentIon, which creates a FragmentMetric the first time an id is seen and
 * can raise its evidence count on repeats. The getters read the same dictionary and return null, 0
 * or NaN for unknown ids instead of throwing.
 */
using System.Collections.Generic;
using System;
using System.Linq;

namespace Genesis.TransferObjects
{
    /// <summary>
    /// Correspond one to one with a peptide chromatogram
    /// </summary>
    public class FragmentGroupMeta
    {
        internal bool? passedReportFilter;

        public List<int> getAllFragmentMeta()
        {
            // Returns a new list of the ids present now, so later adds do not change it; its order
            // is whatever the dictionary enumerates.
            return fragmentMetricDictionary.Keys.ToList();
        }

        /// <summary>
        /// Metrics about each fragment ion.
        /// </summary>
        public Dictionary<int, FragmentMetric> fragmentMetricDictionary = new Dictionary<int, FragmentMetric>();

        public HashSet<ushort> ModificationsPresent = new HashSet<ushort>();


        public FragmentGroupMeta(short channelId)
        {
            this.ChannelId = channelId;
        }

        public short ChannelId { get; private set; }

        public double MonoisotopicMz { get; set; }

        public double Mass { get; set; }

        public String CanonicalMoleculeID { get; set; }

        /// <summary>
        /// This is identified and comes from the ms2 source AND the tracedata base name for HRM/PRM
        /// </summary>
        public String MoleculeId { get; set; }

        public String IntMID { get; set; }

        public string CanonicalMoleculeIDWithCharge { get; internal set; }

        public FragmentMetric getFragmentMetric(int id)
        {
            FragmentMetric fragmentMetric = null;
            fragmentMetricDictionary.TryGetValue(id, out fragmentMetric);
            return fragmentMetric;
        }

        public ushort getFragmentEvidenceCount(int fragmentMetaId)
        {
            FragmentMetric fragmentMeta = null;
            if (fragmentMetricDictionary.TryGetValue(fragmentMetaId, out fragmentMeta))
            {
                return fragmentMeta.EvidenceCount;
            }
            return 0;
        }

        public double getFragmentTheoreticalMz(int fragmentMetaId)
        {
            FragmentMetric fragmentMeta = null;
            if (fragmentMetricDictionary.TryGetValue(fragmentMetaId, out fragmentMeta))
            {
                return fragmentMeta.TheoreticalMZ;
            }
            // NaN marks an unknown id, so callers must test with double.IsNaN, because an equality
            // check against NaN is always false.
            return double.NaN;
        }

        /// <summary>
        /// The mz argument only counts on the first add of an id. Example: add(5, 100.1, true)
        /// gives count 1; add(5, 200.0, true) gives count 2 with m/z still 100.1; add(5, 200.0,
        /// false) leaves both unchanged.
        /// </summary>
        public void addFragmentIon(int id, double mz, bool updateEvidenceCount)
        {
            if (fragmentMetricDictionary.ContainsKey(id))
            {
                if (updateEvidenceCount)
                {
                    // EvidenceCount is a ushort, so in an unchecked context the increment past
                    // 65535 wraps to 0.
                    fragmentMetricDictionary[id].EvidenceCount++;
                }
            }
            else
            {
                fragmentMetricDictionary.Add(id, new FragmentMetric(mz));
            }
        }
    }
}
