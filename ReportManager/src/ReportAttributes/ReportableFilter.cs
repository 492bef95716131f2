using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ReportableInterface;
using EnvironmentVariables;

namespace ReportManager.ReportAttributes
{
    /// <summary>
    /// Identifies our pipeline process.
    /// Publicly exposes a Pipeline that can be inserted into our ReportableFilter Namespace of functions
    /// </summary>
    public abstract class AReportableProcessPipeline : IEnumerable<ReportableInterface.IReportableProcess>
    {
        /// <summary>
        /// Enumerated Reportable Processes.
        /// </summary>
        protected List<ReportableInterface.IReportableProcess> processList = new List<ReportableInterface.IReportableProcess>();

        /// <summary>
        /// Default Constructor
        /// </summary>
        public AReportableProcessPipeline()
        {
            // This calls a subclass override from the base constructor. Subclass field
            // initializers have already run, but the subclass constructor body has not.
            // processList is initialized before this call, so Add works inside initialize.
            this.initialize();
        }

        /// <summary>
        /// Subclasses must implement
        /// </summary>
        protected abstract void initialize();

        /// <summary>
        /// Add additional report process objects.
        /// </summary>
        /// <param name="p"></param>
        protected void Add(ReportableInterface.IReportableProcess p) { this.processList.Add(p); }

        /// <summary>
        /// IEnumerable Implementation
        /// </summary>
        /// <returns></returns>
        public IEnumerator<ReportableInterface.IReportableProcess> GetEnumerator() { return this.processList.Cast<ReportableInterface.IReportableProcess>().GetEnumerator(); }

        /// <summary>
        /// IEnumerable.GetEnumerator Implementation
        /// </summary>
        /// <returns></returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return this.GetEnumerator(); }
    }

    /// <summary>
    /// Method Attribute
    /// Represents a filter used by the export process to enumerate and validate objects.
    /// </summary>
    [Serializable, AttributeUsage(AttributeTargets.Method)]
    public class ReportableFilter : Attribute, IReportableValue
    {
        /// <summary>
        /// Attribute state is fixed at construction; only the auto-properties below have setters.
        /// </summary>
        private readonly string filterName;
        private readonly string filterKey;
        private readonly SoftwareVersionType version;
        private readonly string obsoleteNames;
        private readonly string tooltip;
        private readonly object minValue;
        private readonly object maxValue;
        private readonly int workflow;
        private string[] parameterLabels;
        private readonly bool defaultSelection = true;


        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="filterName">The filter name to display on the export window</param>
        /// <param name="filterKey">Unique filter ID</param>
        /// <param name="version">The Ramjet Software Version</param>
        /// <param name="defaultSelection">True if this filter is default selected on load.</param>
        /// <param name="format">ReportFormat that is default selected on load.</param>
        /// <param name="valueType">Representaion type on export</param>
        /// <param name="tooltip">Additional show help on the export window</param>
        /// <param name="filterType">Enumerator representing if the filter is for objects, matches or spectra result filtering.</param>
        /// <param name="minValue">object of type T representing at least inclusion value for validating input parameters</param>
        /// <param name="maxValue">object of type T representing a maximum inclusion value for validating a range of input parameters</param>
        /// <param name="category">Sets a parameter used to catgeorize this filter on the attribute 'categoryLocation'</param>
        /// <param name="parameterLabels">Names parameters on export windows</param>
        /// <param name="countsAsFilterDepth">True if this method of filtering counts towards the total validation length of the exported object's history.</param>
        /// <param name="obsoleteKeys">Semicolon separated list of deprecated filter keys. Used for deserialization with backwards compatibility</param>
        public ReportableFilter(string filterName, string filterKey, SoftwareVersionType version, bool defaultSelection, ReportFormat format, ReportValueType valueType, string tooltip = "", FilterType filterType = FilterType.propagate, object minValue = null, object maxValue = null, string category = "", string[] parameterLabels = null, bool countsAsFilterDepth = true, string obsoleteKeys = "")
        {
            // Unlike the other attributes, the workflow field is not assigned here, so getWorkflow
            // returns 0.
            this.filterName = filterName;
            this.filterKey = filterKey;
            this.tooltip = tooltip;
            this.defaultSelection = defaultSelection;
            this.version = version;
            // Kept as one string and split on demand by getDeprecatedNames.
            this.obsoleteNames = obsoleteKeys;
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.ReportFormat = format;
            this.ReportValueType = valueType;
            Category = category;
            this.parameterLabels = parameterLabels;
            // Defaults to FilterType.propagate when the caller omits it.
            this.filterType = filterType;
            this.CountTowardsFilterDepth = countsAsFilterDepth;
        }

        /// <summary>
        /// Get the Ramjet Software Version
        /// </summary>
        /// <returns></returns>
        public SoftwareVersionType getVersionNumber() { return this.version; }

        /// <summary>
        /// Gets the display name used for parameters on the export window. This is an optional value which
        /// defaults to [Parameter<incrementing integer>]
        /// </summary>
        /// <returns></returns>
        public string[] getParameterLabels() { return this.parameterLabels; }

        /// <summary>
        /// CHecked be default in the report export window?
        /// </summary>
        /// <returns></returns>
        public bool isChecked() { return this.defaultSelection; }

        /// <summary>
        /// The report preview selected formats must contain one of these formats
        /// </summary>
        /// <returns></returns>
        public ReportFormat ReportFormat { get; set; }

        /// <summary>
        /// Representation type on export on export window
        /// </summary>
        /// <returns></returns>
        public ReportValueType ReportValueType { get; set; }

        /// <summary>
        /// Tooltip to be shown on the export window.
        /// </summary>
        /// <returns></returns>
        public string getReportableToolTip() { return this.tooltip; }

        /// <summary>
        /// Collection and Filter Key of related string to initialize on load.
        /// </summary>
        public AutoCompleteListFilterInitializer ParamAutoCompleteBoxInitializer { get; set; }

        /// <summary>
        /// The unique filter ID
        /// </summary>
        /// <returns></returns>
        public string getReportableId() { return this.filterKey; }

        /// <summary>
        /// The filter name to display on the export window
        /// </summary>
        /// <returns></returns>
        public string getFilterName() { return this.filterName; }

        /// <summary>
        /// Workflow group
        /// </summary>
        /// <returns></returns>
        public int getWorkflow() { return this.workflow; }

        /// <summary>
        /// Semicolon separated list of deprecated filter keys. Used for deserialization with backwards compatibility
        /// </summary>
        /// <returns></returns>
        public string[] getDeprecatedNames() { if (!this.obsoleteNames.Equals("")) return this.obsoleteNames.Split(';'); return null; }

        /// <summary>
        /// object of type T representing at least inclusion value for validating input parameters
        /// </summary>
        /// <returns></returns>
        public object getMinValue() { return this.minValue; }


        /// <summary>
        /// representing a maximum inclusion value for validating a range of input parameters
        /// </summary>
        /// <returns></returns>
        public object getMaxValue() { return this.maxValue; }

        /// <summary>
        /// categorizes this filter on the given representation value ReportValueType.Category
        /// </summary>
        public string Category {get;set;}

        /// <summary>
        /// True if this method of filtering counts towards the total validation length of the exported object's history.
        /// </summary>
        public bool CountTowardsFilterDepth { get;private set; }

        /// <summary>
        /// Enumerator representing if the filter is for objects, matches or spectra result filtering.
        /// </summary>
        public FilterType filterType { get; private set; }


        /// <summary>
        /// Is the filter represented by the collection? 
        /// Only use case is for parameterized filters.
        /// </summary> 
        /// It is always false.
        public bool isACollection() { return false; }

        /// <summary>
        /// Is the filter cached?
        /// It is always false.
        /// </summary>
        public bool isCached() { return false; }
    }

    /// <summary>
    /// Allows for a pool of plugins to relate their parameter with a given key. 
    /// </summary>
    public class AutoCompleteListFilterInitializer
    {
        /// <summary>
        /// The pool of plugins with a list of values to initialize with.
        /// </summary>
        public ICollection pool;

        /// <summary>
        /// The related reportable key. To extrapolate the parameter from Reportable key.
        /// </summary>
        public String key;
    }
}
