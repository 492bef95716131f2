using System;
using System.Linq;
using ReportableInterface;
using EnvironmentVariables;

namespace ReportManager.ReportAttributes
{
    /// <summary>
    /// Member attribute
    /// Identifies a public field, property, or method of a class that indicates additional metadata for reporting.
    /// </summary>
    [Serializable, AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    public class ReportableValue : Attribute, IReportableValue
    {
        /// <summary>
        /// All fields are readonly; only ValueType and ReportFormat can change after construction.
        /// </summary>
        private readonly string internalName;
        private readonly string label;
        private readonly bool collection;
        private readonly ReportFormat defaultChecked;
        private readonly SoftwareVersionType version;
        private readonly string obsoleteNames;
        private readonly string tooltip;
        private readonly int enumIndice;
        private readonly string category;
        private readonly bool cached;
        private readonly SoftwareVersionType[] defaultVersionsArray;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ReportableValue()
        {
            // The parameterless form leaves every other field at its default: the strings are
            // null, enumIndice is 0 rather than -1, and defaultVersionsArray is null.
            this.internalName = null;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="label">Name to be displayed on export windows</param>
        /// <param name="reportableKey">Unique ID</param>
        /// <param name="version">The Ramjet Software Version</param>
        /// <param name="defaultCheckedFormat">if the format is checked by default; is true.</param>
        /// <param name="collection">is an array; is true</param>
        /// <param name="format">The report format of the value.</param>
        /// <param name="valueType">how to represent the data on export.</param>
        /// <param name="enumIndice">Index of an enum definition to print values.</param>
        /// <param name="tooltip">tooltip to show on export windows</param>
        /// <param name="category">Big Picture “Grouping” in which to determine which fields get the CharacterHistoryComparison</param>
        /// <param name="isCached">Cache object when first serialized?</param>
        /// <param name="defaultVersionsArray">This exact member exists for these<version></param>
        /// <param name="obsoleteKeys">Semicolon separated list of deprecated filter keys. Used for deserialization with backwards compatibility</param>
        public ReportableValue(string label, string reportableKey, SoftwareVersionType version, ReportFormat defaultCheckedFormat, bool collection, ReportableInterface.ReportFormat format = ReportableInterface.ReportFormat.None, ReportableInterface.ReportValueType valueType = ReportableInterface.ReportValueType.Field, int enumIndice = -1, string tooltip = "", string category = "", bool isCached = false, SoftwareVersionType[] defaultVersionsArray = null,string obsoleteKeys = "")
        {
            // enumIndice defaults to -1 when omitted, meaning no enum lookup is set.
            this.label = label;
            this.internalName = reportableKey;
            this.tooltip = tooltip;
            this.defaultChecked = defaultCheckedFormat;
            this.collection = collection;
            this.version = version;
            // Kept as one string and split on semicolons by getDeprecatedKeys; an empty string
            // yields null rather than an empty array.
            this.obsoleteNames = obsoleteKeys;
            this.enumIndice = enumIndice;
            this.category = category;
            this.ValueType = valueType;
            this.ReportFormat = format;
            this.cached = isCached;
            // null means the member is checked by default for every version, as isChecked shows.
            this.defaultVersionsArray = defaultVersionsArray;
        }

       
        /// <summary>
        /// The exact entity this applies to.
        /// </summary>
        /// <returns></returns>
        public string getCategoryName() { if (!string.IsNullOrEmpty(this.category)) return this.category; return null; }

        /// <summary>
        /// Get the Ramjet Software Version
        /// </summary>
        /// <returns></returns>
        public SoftwareVersionType getVersionNumber() { return this.version; }

        /// <summary>
        /// Is the property supported only for specific versions?
        /// </summary>
        /// <returns></returns>
        public SoftwareVersionType[] getDefaultVersions() { return this.defaultVersionsArray; }

        /// <summary>
        /// Representation type for the exported data.
        /// </summary>
        public ReportValueType ValueType { get; set; }

        /// <summary>
        /// Representation type for the exported data.
        /// </summary>
        public ReportFormat ReportFormat { get; set; }

        /// <summary>
        /// Is the current member selected for this version and this format by default.
        /// </summary>
        /// <param name="format">Format</param>
        /// <param name="version">Ramjet Version</param>
        /// <returns></returns>
        public bool isChecked(ReportFormat format, SoftwareVersionType version) {
            // Both conditions must hold. The default format must match, or be ReportFormat.All,
            // and the version must appear in defaultVersionsArray, unless that array is null. For
            // example, with a default format of All and versions [A], version A gives true and
            // version B gives false.
            return (this.defaultChecked == format || this.defaultChecked == ReportFormat.All) && ((this.defaultVersionsArray == null) || (this.defaultVersionsArray.Contains(version)));
        }

        /// <summary>
        /// is the member represented by an indexed structure?
        /// </summary>
        /// <returns></returns>
        public bool isACollection() { return this.collection; }

        /// <summary>
        /// Lookup member value in other fields for enumerator
        /// </summary>
        /// <returns></returns>
        public int getEnumIndex() { return this.enumIndice; }

        /// <summary>
        /// Tooltip to represent on the export window.
        /// </summary>
        /// <returns></returns>
        public string getReportableToolTip() { return this.tooltip; }

        /// <summary>
        /// Unique IdString ID
        /// </summary>
        /// <returns></returns>
        public string getReportableId() { return this.internalName; }

        /// <summary>
        /// Display name
        /// </summary>
        /// <returns></returns>
        public string getLabel() { return this.label;}

        /// <summary>
        /// Semicolon separated list of deprecated filter keys. Used for deserialization with backwards compatibility
        /// </summary>
        /// <returns></returns>
        public string[] getDeprecatedKeys() { if (!string.IsNullOrEmpty(this.obsoleteNames)) return this.obsoleteNames.Split(';'); return null ; }

        /// <summary>
        /// must this data be loaded into the database when first visualized?
        /// </summary>
        /// <returns></returns>
        public bool isCached() { return this.cached; }

        /// <summary>
        /// Values take part in no workflow group.
        /// </summary>
        public int getWorkflow() { return 0; }

        /// <summary>
        /// The category name as given, "" when none.
        /// </summary>
        public string Category { get { return this.category; } }
    }
}
