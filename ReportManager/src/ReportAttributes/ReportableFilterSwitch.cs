using System;

namespace ReportManager.ReportAttributes
{
    /// <summary>
    /// Implements: IReportableFilterSwitch
    /// Method Attribute
    /// Represents a filter used by the export process to enumerate and validate objects.
    /// </summary>
    [Serializable, AttributeUsage(AttributeTargets.Method)]
    public class ReportableFilterSwitch : Attribute, ReportableInterface.IReportableFilterSwitch
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">Id to show for Export filters</param>
        public ReportableFilterSwitch(string id)
        {
            // The id is stored as given, and its setter is public so it can be changed later.
            this.Id = id;
        }

        /// <summary>
        /// Export Filter Listing ID
        /// </summary>
        public string Id { get; set; }
    }
}
