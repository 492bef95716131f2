/*
 * Holds the fragment-ion filter settings for a spectral library as public fields, each a
 * BoolProperty toggle wrapping its own parameter object. Callers read the fields directly; the
 * class itself performs no filtering.
 */
using EnvironmentVariables;
using PropertiesManagerNS;
using System;
using System.Linq;

namespace ProcessLayer.AnalysisProperties
{
    public class LibraryFragmentIonFilter
    {
        /// <summary>
        /// The range object gets Min 300 and Max 1800, and the trailing 0 is the shared lower bound
        /// passed to both the Min and the Max property.
        /// </summary>
        public BoolProperty mzFilter = new BoolProperty(true, "m/z ", "Keep fragment ions with Min ≤ m/z  ≥ Max", SoftwareVersionType.All, new TrueDoubleRangePropertyObject("Min", "Max", SoftwareVersionType.All, 300, 1800, 0));
        public BoolProperty ionChargeFilter = new BoolProperty(false, "Ion Charge", "Keeps fragment ions with charge between 1 <= charge <= Max", SoftwareVersionType.All, new TrueIntPropertyObject("Max", "", SoftwareVersionType.All, 3, min: 1));
        public BoolProperty ionTypeFilter = new BoolProperty(false, "Ion Type", "Removes fragment ions that are of specified ion types (y, b, a) regardless of loss type", SoftwareVersionType.All, new ProcessLayer.AnalysisProperties.IonChargeFilters.SpecificIonTypeFilter());
        public BoolProperty numberFilter = new BoolProperty(true, "Ion Number", "Removes fragment ions with number < N", SoftwareVersionType.ESKD, new TrueIntPropertyObject("N", "", SoftwareVersionType.All, 3));
        public BoolProperty relativeFragmentIntensityFilter = new BoolProperty(true, "Relative Intensity", "Removes fragment ions with relative intensity < Min", SoftwareVersionType.ESKD_7, new TrueIntPropertyObject("Min", "", SoftwareVersionType.ESKD_7, 5));
    }

}
