using System.Collections.Generic;
using PelbeRex.Stats;

namespace Genesis.TransferObjects
{
    /// <summary>
    /// Describes an iRT retention time peptide. Used in alignment and retnetion time empirical prediction of LC runs.
    /// </summary>
    public class RetentionTimePeptide : System.IComparable<RetentionTimePeptide>
    {
        /// <summary>
        /// Holds every expected iRT added for this ID. It always has at least one entry because the
        /// constructor adds one.
        /// </summary>
        List<float> expectedIRTList = new List<float>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id"></param>
        /// <param name="expectedIRT"></param>
        /// <param name="IsHRMKitPeptide"></param>
        public RetentionTimePeptide(string id, float expectedIRT, bool IsHRMKitPeptide)
        {
            // Interned because many instances share the same IDs, so equal IDs reuse one string.
            ID = string.Intern(id);
            expectedIRTList.Add(expectedIRT);
            this.IsHRMKitPeptide = IsHRMKitPeptide;
        }

        /// <summary>
        /// Median of the expected iRT values recorded for this peptide.
        /// </summary>
        public float MedianExpectediRT
        {
            get
            {
                // A single value is returned directly and skips the median computation, which is
                // the usual case.
                if (expectedIRTList.Count == 1)
                {
                    return expectedIRTList[0];
                }
                return Stats.median(expectedIRTList);
            }
        }

        /// <summary>
        /// When the data was acquired, this tells us that a reference HRMKiT peptide was spiked in here
        /// This flag may be used when calculating RT related metrics because RT is anchored by HRMKiT peptide
        /// </summary>
        public bool IsHRMKitPeptide { get; set; }

        /// <summary>
        /// Compares by median expected iRT.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(RetentionTimePeptide other)
        {
            // Ordering by median lets peptides be sorted along the retention axis. Equal medians
            // compare as 0, so the sort order among them is not fixed. A null other throws.
            return this.MedianExpectediRT.CompareTo(other.MedianExpectediRT);
        }

        public string RealStrippedSequence { get; set; }

        public string ID { get; set; }

        /// <summary>
        /// Allows me to keep track of how many iRT's correspond to each iRT peptide ID.
        /// We expect just 1 typically. But sometimes more.
        /// </summary>
        /// <param name="iRT"></param>
        public void addExpectediRT (float iRT)
        {
            // Repeated values are kept, so they weigh in the median. For example, 10, 10 and 40
            // give 10.
            expectedIRTList.Add(iRT);
        }
    }
}
