using System.Collections.Generic;

namespace ReportableInterface
{
    /// <summary>
    /// A filter or process as the user set it: on or off, and its parameter values in the order
    /// of the filter method's (or process constructor's) parameters.
    /// </summary>
    public class UserSelectedFilter
    {
        public UserSelectedFilter(IReportableValue attribute, bool active, FilterType filterType)
        {
            this.Attribute = attribute;
            this.Active = active;
            this.FilterType = filterType;
            this.Parameters = new List<object>();
        }

        /// <summary>
        /// A filter set by its key alone; the export binds the attribute of that key.
        /// </summary>
        public UserSelectedFilter(bool active)
            : this(null, active, FilterType.WHERE_MISC)
        {
        }

        public IReportableValue Attribute { get; set; }

        public bool Active { get; set; }

        public FilterType FilterType { get; set; }

        public List<object> Parameters { get; set; }
    }
}
