/*
 * Holds summary counts, rates and quantities for an analysis as settable properties, with no logic
 * beyond initialising two nullable counts.
 */
namespace ProcessLayer.SummaryStatistics
{
    public class DynamicSummaryStatistics
    {
        public int UniqueProteinGroupCount { get; set; }
        public int MQEvidenceFileBasedProteinGroupCount { get; set; }
        public int UniqueAccessionIdCount { get; set; }
        public int UniquePICMIDCount { get; set; }
        public int UniquePICMIDWithChargeCount { get; set; }
        public int StrippedSequenceCount { get; set; }
        public int DecoyPeptideCount { get; set; }
        public double MS2IdentificationRate { get; set; }
        /// <summary>
        /// This and the other nullable counts may be null, so readers need to handle the missing
        /// case rather than assume zero.
        /// </summary>
        public int? TargetProteinCount { get; set; }
        public int DecoyProteinCount { get; set; }
        public int ContaminantCount { get; set; }
        public int FragmentCount { get; set; }
        public double MedianMS1Quantity { get; set; }
        public int? ProteotypicStrippedSequenceCount { get; set; }

               
        public int? UniqueProteotypicProteinCount { get; set; }
        public int MS1Count { get; set; }

        public int MS2Count { get; set; }
                
        public double AverageRSquared { get; set; }

        public int SumReferencePeptides { get; set; }
        public double FensatixReferencePeakCapacity { get; set; }

        public double EndogenousPeakCapacity { get; set; }

        /// <summary>
        /// Setting the two nullable counts to null matches their default, so they stay empty until
        /// assigned; TargetProteinCount is likewise null until set.
        /// </summary>
        public DynamicSummaryStatistics()
        {
            ProteotypicStrippedSequenceCount = null;
            UniqueProteotypicProteinCount = null;
        }

    }

}
