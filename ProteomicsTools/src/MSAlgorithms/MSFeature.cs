using System.Collections.Generic;

namespace ProteomicsTools.MSAlgorithms
{
    /// <summary>
    /// The isotope envelope of one ion: its peaks from the monoisotopic one upwards and its
    /// charge. Score is set by the detector that found the envelope.
    /// </summary>
    public class MSFeature
    {
        public MSFeature(List<MSPeak> isotopes, ushort charge)
        {
            Isotopes = isotopes;
            Charge = charge;
        }

        public List<MSPeak> Isotopes { get; private set; }

        public ushort Charge { get; private set; }

        public MSPeak MonoIsotopic
        {
            get { return Isotopes[0]; }
        }

        /// <summary>
        /// The m/z of the monoisotopic peak.
        /// </summary>
        public double MZ
        {
            get { return MonoIsotopic.ApexMZ; }
        }

        /// <summary>
        /// The neutral monoisotopic mass.
        /// </summary>
        public double Mass
        {
            get { return MSUtil.getMass(MZ, Charge); }
        }

        public double Score { get; set; }

        public override string ToString()
        {
            return MZ + " " + Charge + "+ (" + Isotopes.Count + " isotopes)";
        }
    }
}
