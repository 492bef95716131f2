/*
 * Sorts quality metrics into categories. The first attribute argument of each category is its
 * display text, and the second is always empty. Members have no explicit values, so each takes its
 * position: SamplePreparation is 0 and search is 10.
 */
using EnvironmentVariables;

namespace QualityControl.Enums
{
    /// <summary>
    /// Groups quality metrics. The first argument of each attribute is the text shown to the user.
    /// </summary>
    public enum QCCategory
    {
        [EnumPropertyDisplayName("Sample Preparation", "")]
        SamplePreparation,

        [EnumPropertyDisplayName("Liquid Chromatography", "")]
        LiquidChromatography,

        [EnumPropertyDisplayName("Electrospray Ionization", "")]
        ElectrosprayIonization,

        [EnumPropertyDisplayName("Mass Spectrometer", "")]
        MassSpectrometer,

        [EnumPropertyDisplayName("Analysis", "")]
        Analysis,

        [EnumPropertyDisplayName("iRT peptides", "")]
        IrtPeptides,
        
        [EnumPropertyDisplayName("General", "")]
        General,

        [EnumPropertyDisplayName("Discovery", "")]
        Discovery,

        [EnumPropertyDisplayName("DDA Advanced", "")]
        DDAAdvanced,

        [EnumPropertyDisplayName("Sample", "")]
        Sample,

        [EnumPropertyDisplayName("Search", "")]
        search,

        /// <summary>
        /// An alias sharing General's value 6, so parsing "generic" gives General, and it adds no
        /// category or display text of its own.
        /// </summary>
        generic = General

    }
}
