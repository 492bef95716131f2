/*
 * Holds a set of masses that the constructor starts empty, so Masses is non-null unless
 * reassigned.
 */
using System.Collections.Generic;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class SummaryStrippedSequence
    {
        public SummaryStrippedSequence()
        {
            Masses = new HashSet<double>();
        }

        public HashSet<double> Masses { get; set; }
    }
}
