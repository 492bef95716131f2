using System;
using ReportableInterface;
using EnvironmentVariables;

namespace ReportManager.ReportAttributes
{
    /// <summary>
    /// Member attribute
    /// Uniquely identifies a method, which initializes static members of a DLL. Such methods are called at the beginning of an assembly's execution
    /// </summary>
    [Serializable, AttributeUsage(AttributeTargets.Method|AttributeTargets.Property|AttributeTargets.Field)]
    public class ReportableInitializer : Attribute, IReportableValue
    {
        /// <summary>
        /// Attribute state is fixed at construction, except ReportFormat and Category, which have
        /// setters.
        /// </summary>
        private readonly string label;
        private readonly string initializerKey;
        private readonly SoftwareVersionType version;
        private readonly string tooltip;
        private readonly object minValue, maxValue;
        private readonly int workflow;
        private string[] parameterLabels;
        private readonly bool defaultSelection = true;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="label">Name to be displayed on export windows</param>
        /// <param name="initializerKey">Unique ID</param>
        /// <param name="version">The Ramjet Software Version</param>
        /// <param name="defaultSelection">True; if checked by default for all reports.</param>
        /// <param name="format">The report format of the initializer.</param>
        /// <param name="minValue">A minimum value. Using a lenient value lets the filter be disabled if not found. Using a strict value will cause the export to fail if not found.</param>
        /// <param name="maxValue">A maximum value. Using a lenient value lets the filter be disabled if not found. Using a strict value will cause the export to fail if not found.</param>
        /// <param name="tooltip">A tooltip sumamrizing the data written.</param>
        /// <param name="category">Represents a category name selecting all initializers with a given category name which will update the report only once per time.</param>
        /// <param name="parameterLabels">Sets the names of the optional parameters for report export filter writing.</param>
        /// <param name="workflowgroup">The workflow group to check once finished to generate the report.</param>
        public ReportableInitializer(string label, string initializerKey, SoftwareVersionType version, bool defaultSelection, ReportFormat format, object minValue = null, object maxValue = null, string tooltip = "", string category = "", string[] parameterLabels = null, int workflowgroup = 0)
        {
            // There is no filter type or obsolete-key list here, unlike ReportableFilter;
            // initializers are identified by initializerKey alone.
            this.label = label;
            this.initializerKey = initializerKey;
            this.version = version;
            this.defaultSelection = defaultSelection; 
            this.tooltip = tooltip;
            // workflowgroup defaults to 0 when omitted.
            this.workflow = workflowgroup;
            this.Category = category;
            // Bounds are stored untyped as object; their type must match whatever the export
            // window compares them against.
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.ReportFormat = format;
            this.parameterLabels = parameterLabels;
        }

        /// <summary>
        /// Unique initializer ID
        /// </summary>
        /// <returns></returns>
        public string getReportableId() { return this.initializerKey; }

        /// <summary>
        /// Report format field
        /// </summary>
        public ReportFormat ReportFormat { get; set; }

        /// <summary>
        /// Category name
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Name to be displayed on export windows
        /// </summary>
        /// <returns></returns>
        internal string getInitializerName() { return label;}

        /// <summary>
        /// tooltip for the export window
        /// </summary>
        /// <returns></returns>
        internal string getReportableToolTip() { return tooltip; }

       /// <summary>
        /// Checked by default?
        /// </summary>
        /// <returns></returns>
        internal bool isChecked() { return defaultSelection; }

        /// <summary>
        /// Lowest applicable inclusion value.
        /// </summary>
        /// <returns></returns>
        internal object getMinValue() { return minValue; }


        /// <summary>
        /// Highest applicable inclusion value.
        /// </summary>
        /// <returns></returns>
        internal object getMaxValue() { return maxValue; }

 
        /// <summary>
        /// Analysis workflow year.
        /// </summary>
        /// <returns></returns>
        public SoftwareVersionType getVersionNumber() { return version; }

        /// <summary>
        /// Workflow Group
        /// </summary>
        /// <returns></returns>
        public int getWorkflow() { return workflow;}

        /// <summary>
        /// Labels to show on export windows; Instead of Parameter<incrementing row> in order of attribute hierarchical location.
        /// </summary>
        /// <returns></returns>
        internal string[] getParameterLabels() { return this.parameterLabels; }

        /// <summary>
        /// An initializer is never a collection.
        /// </summary>
        public bool isACollection() { return false; }

        /// <summary>
        /// An initializer is never cached.
        /// </summary>
        public bool isCached() { return false; }
    }
}
