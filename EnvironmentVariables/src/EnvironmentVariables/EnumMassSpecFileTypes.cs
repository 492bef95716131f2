/*
 * Names the supported mass spectrometry vendor and acquisition file types, each with a display
 * name from its attribute. The primary members take consecutive values from Fensatix = 0 to
 * ExternalMaxQuant = 10, so Fensatix is the default value.
 */
namespace EnvironmentVariables
{
    public enum EnumMassSpecFileTypes
    {
        [EnumPropertyDisplayName("Fensatix", "")]
        Fensatix,
        [EnumPropertyDisplayName("Thermo", "")]
        Thermo,
        [EnumPropertyDisplayName("ABSciex", "")]
        Absciex,
        [EnumPropertyDisplayName("Waters", "")]
        Waters,
        [EnumPropertyDisplayName("Agilent", "")]
        Agilent,
        [EnumPropertyDisplayName("All", "")]
        All,
        [EnumPropertyDisplayName("Unknown", "")]
        Unknown,
        [EnumPropertyDisplayName("Bruker", "")]
        Bruker,
        [EnumPropertyDisplayName("Specific", "")]
        Specific,
        [EnumPropertyDisplayName("Native DDA", "")]
        NativeDDA,
        [EnumPropertyDisplayName("External MaxQuant", "")]
        ExternalMaxQuant,

        // Other spellings the callers use for the types above.
        BGS = Fensatix,
        /// <summary>
        /// Each alias takes its target's value, so RAW_FILE == Thermo is true and a stored value
        /// can't tell which spelling produced it.
        /// </summary>
        ThermoOrbitrapRaw = Thermo,
        RAW_FILE = Thermo,
        ABS_SCIEX_WIFF = Absciex,
        WIFF_FILE = Absciex,
        ABI = Absciex,
        Other = Unknown
    }
}
